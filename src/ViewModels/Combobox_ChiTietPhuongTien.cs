namespace myvehicles.ViewModels
{
    /// <summary>
    /// One row of the vehicle picker: type, name, plate and odometer text such as "12,345(km)".
    /// </summary>
    public class Combobox_ChiTietPhuongTien
    {
        public int id_phuongtien { get; set; }
        public string LoaiXe { get; set; }
        public string TenXe { get; set; }
        public string BienSo { get; set; }
        public string Sokm { get; set; }
        public double fonsize { get; set; }
    }
}
