using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace myvehicles.Models
{
    public static class SettingsPluginHelper
    {
        /// <summary>
        /// The phone's settings store.
        /// </summary>
        public static ISettings Instance => CrossSettings.Current;
    }
}
