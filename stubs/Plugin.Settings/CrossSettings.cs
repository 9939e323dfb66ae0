// Stand-in for the Xam.Plugins.Settings package (Plugin.Settings), which no registry here serves.
// The phone's preferences are kept in a small JSON file: the path in MYVEHICLES_SETTINGS, else
// myvehicles/settings.json in the user's local app-data folder (the current folder when there is none).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        static readonly Lazy<ISettings> implementation = new Lazy<ISettings>(() => new SettingsImplementation());

        public static ISettings Current => implementation.Value;
    }

    /// <summary>
    /// Every value is stored as its invariant text, so a key written as one type can be read as
    /// another (e.g. "5" written as string, read as int); text that does not parse gives the default.
    /// </summary>
    class SettingsImplementation : ISettings
    {
        static readonly object khoa = new object();

        static string DuongDan()
        {
            var path = Environment.GetEnvironmentVariable("MYVEHICLES_SETTINGS");
            if (!string.IsNullOrEmpty(path))
                return path;
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            if (string.IsNullOrEmpty(folder))
                return Path.Combine(Directory.GetCurrentDirectory(), "myvehicles.settings.json");
            return Path.Combine(folder, "myvehicles", "settings.json");
        }

        static Dictionary<string, string> Doc()
        {
            var path = DuongDan();
            if (!File.Exists(path))
                return new Dictionary<string, string>();
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path))
                ?? new Dictionary<string, string>();
        }

        static void Ghi(Dictionary<string, string> values)
        {
            var path = DuongDan();
            var folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            File.WriteAllText(path, JsonConvert.SerializeObject(values, Formatting.Indented));
        }

        static string Lay(string key)
        {
            lock (khoa)
            {
                return Doc().TryGetValue(key, out var value) ? value : null;
            }
        }

        static bool Luu(string key, string value)
        {
            lock (khoa)
            {
                var values = Doc();
                values[key] = value;
                Ghi(values);
                return true;
            }
        }

        public string GetValueOrDefault(string key, string defaultValue)
        {
            return Lay(key) ?? defaultValue;
        }

        public int GetValueOrDefault(string key, int defaultValue)
        {
            return int.TryParse(Lay(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
        }

        public bool GetValueOrDefault(string key, bool defaultValue)
        {
            return bool.TryParse(Lay(key), out var value) ? value : defaultValue;
        }

        public double GetValueOrDefault(string key, double defaultValue)
        {
            return double.TryParse(Lay(key), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
        }

        public bool AddOrUpdateValue(string key, string value)
        {
            return Luu(key, value);
        }

        public bool AddOrUpdateValue(string key, int value)
        {
            return Luu(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public bool AddOrUpdateValue(string key, bool value)
        {
            return Luu(key, value.ToString());
        }

        public bool AddOrUpdateValue(string key, double value)
        {
            return Luu(key, value.ToString("R", CultureInfo.InvariantCulture));
        }

        public bool Contains(string key)
        {
            return Lay(key) != null;
        }
    }
}
