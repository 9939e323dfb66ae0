namespace myvehicles.ViewModels
{
    /// <summary>
    /// One row of the vehicle list; LoaiXe is the icon file of the vehicle type.
    /// </summary>
    public class DanhSachPhuongTienModel
    {
        public int id_phuongtien { get; set; }
        public string LoaiXe { get; set; }
        public string nhanhieu { get; set; }
        public string bienso { get; set; }
        public string sokm { get; set; }
        public double fonsize { get; set; }
    }
}
