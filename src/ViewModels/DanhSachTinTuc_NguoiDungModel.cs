namespace myvehicles.ViewModels
{
    /// <summary>
    /// One traffic alert reported by a user, as listed on the map.
    /// </summary>
    public class DanhSachTinTuc_NguoiDungModel
    {
        public int id_tintuc_nguoidung { get; set; }
        public string loaitin { get; set; }
        public string diadiem { get; set; }
        public string thoigian { get; set; }
        public double fontsize { get; set; }
        public double fontsize2 { get; set; }
    }
}
