namespace myvehicles.Models
{
    /// <summary>
    /// State of the OBD add-car flow shared between its screens: the auto-read mode, the copy
    /// stage, the last voltage readings, the user and the GPS/reconnect flags.
    /// </summary>
    public static class AppSettings
    {
        public static int auto;
        public static int CopyFaild;
        public static double sMap;
        public static double BienSoXe_VIN;
        public static TaiKhoan USER = new TaiKhoan();
        public static int SOKIEMTRA_KETNOIXE;
        public static int Policy_ManHinhGPS;
        public static int Learn_5_manhinhGPS;
        public static int SET_CONNECTED_AGAIN;
        public static int ACCEPT_DISCONNETION_STATUS;
        public static int DU_LIEU_KHOI_TAO;
    }
}
