namespace myvehicles.ViewModels
{
    /// <summary>
    /// One row of the admin news list.
    /// </summary>
    public class TinTucModel
    {
        public int id_tintuc { get; set; }
        public string tieude { get; set; }
        public string noidung { get; set; }
        public string anh { get; set; }
        public string ThoiGian { get; set; }
        public double fontsize { get; set; }
        public double fontsize2 { get; set; }
    }
}
