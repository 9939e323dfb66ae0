namespace myvehicles.Model
{
    /// <summary>
    /// Names of the settings the expense screen keeps: currency, expense/income mode, the chosen
    /// car and its type and km.
    /// </summary>
    public static class SettingKey
    {
        public const string key_CURRENCY = "key_CURRENCY";
        public const string key_Chi = "key_Chi";
        public const string key_xedayu = "key_xedayu";
        public const string key_id_myvehicles = "key_id_myvehicles";
        public const string key_Car_loai = "key_Car_loai";
        public const string key_SoKm = "key_SoKm";
    }
}
