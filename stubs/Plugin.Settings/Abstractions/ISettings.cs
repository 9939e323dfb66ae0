// Stand-in for the Xam.Plugins.Settings package (Plugin.Settings.Abstractions), which no registry here serves.
namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// Lacks the package's Remove, Clear, other value types and fileName parameters.
    /// </summary>
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);
        int GetValueOrDefault(string key, int defaultValue);
        bool GetValueOrDefault(string key, bool defaultValue);
        double GetValueOrDefault(string key, double defaultValue);

        bool AddOrUpdateValue(string key, string value);
        bool AddOrUpdateValue(string key, int value);
        bool AddOrUpdateValue(string key, bool value);
        bool AddOrUpdateValue(string key, double value);

        bool Contains(string key);
    }
}
