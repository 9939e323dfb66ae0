namespace myvehicles.Model
{
    /// <summary>
    /// Names of the settings the dealer booking keeps, and the function name of the history
    /// update request.
    /// </summary>
    public static class Constant
    {
        public const string CookieUser = "CookieUser";
        public const string VehicleString = "VehicleString";
        public const string UserPhoneId = "UserPhoneId";
        public const string NumSerial = "NumSerial";
        public const string LogUid = "LogUid";
        public const string TokenId = "TokenId";
        public const string RevervationId = "RevervationId";
        public const string PopupUpdateApp = "PopupUpdateApp";
        public const string PopupUpdateVersion = "PopupUpdateVersion";
        public const string SuaDoiThongTinBaoDuong = "SuaDoiThongTinBaoDuong";
    }
}
