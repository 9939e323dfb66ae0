using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace myvehicles.StaticClasses
{
    /// <summary>
    /// The app's settings, each kept under its own name in the device settings store.
    /// </summary>
    public static class Settings
    {
        private static ISettings AppSettings
        {
            get { return CrossSettings.Current; }
        }

        /// <summary>
        /// Base font size of every screen.
        /// </summary>
        public static int fonsize
        {
            get { return AppSettings.GetValueOrDefault(nameof(fonsize), 15); }
            set { AppSettings.AddOrUpdateValue(nameof(fonsize), value); }
        }

        /// <summary>
        /// "TiengViet" or "TiengAnh".
        /// </summary>
        public static string NgonNgu
        {
            get { return AppSettings.GetValueOrDefault(nameof(NgonNgu), "TiengViet"); }
            set { AppSettings.AddOrUpdateValue(nameof(NgonNgu), value); }
        }

        /// <summary>
        /// V.I.P bought.
        /// </summary>
        public static bool IsPro
        {
            get { return AppSettings.GetValueOrDefault(nameof(IsPro), false); }
            set { AppSettings.AddOrUpdateValue(nameof(IsPro), value); }
        }

        /// <summary>
        /// Skip ads bought.
        /// </summary>
        public static bool BoQuaQuangCao
        {
            get { return AppSettings.GetValueOrDefault(nameof(BoQuaQuangCao), false); }
            set { AppSettings.AddOrUpdateValue(nameof(BoQuaQuangCao), value); }
        }

        /// <summary>
        /// Voice alerts on the map.
        /// </summary>
        public static bool IsDocAmThanh
        {
            get { return AppSettings.GetValueOrDefault(nameof(IsDocAmThanh), true); }
            set { AppSettings.AddOrUpdateValue(nameof(IsDocAmThanh), value); }
        }

        /// <summary>
        /// Screen height of the device.
        /// </summary>
        public static double h_myvehicles
        {
            get { return AppSettings.GetValueOrDefault(nameof(h_myvehicles), 0.0); }
            set { AppSettings.AddOrUpdateValue(nameof(h_myvehicles), value); }
        }

        /// <summary>
        /// Height of the notch, 0 when there is none.
        /// </summary>
        public static double Height_Notch
        {
            get { return AppSettings.GetValueOrDefault(nameof(Height_Notch), 0.0); }
            set { AppSettings.AddOrUpdateValue(nameof(Height_Notch), value); }
        }

        /// <summary>
        /// Id of the logged-in user.
        /// </summary>
        public static int id_user_myvehicles
        {
            get { return AppSettings.GetValueOrDefault(nameof(id_user_myvehicles), 1); }
            set { AppSettings.AddOrUpdateValue(nameof(id_user_myvehicles), value); }
        }
    }
}
