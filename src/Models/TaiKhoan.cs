namespace myvehicles.Models
{
    /// <summary>
    /// The signed-in user of the OBD add-car flow, known by MyUID.
    /// </summary>
    public class TaiKhoan
    {
        public string MyUID { get; set; }
    }

    /// <summary>
    /// What the user's account allows: the Google banner, and whether the account is shared.
    /// </summary>
    public class ThongTinTaiKhoan
    {
        public bool IsGoogleAdStatus { get; set; }
        public bool IsChiaSe { get; set; }
    }
}
