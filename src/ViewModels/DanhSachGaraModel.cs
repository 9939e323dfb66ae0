namespace myvehicles.ViewModels
{
    /// <summary>
    /// One row of the garage list; XepHang is the star image file, e.g. "star_4.png".
    /// </summary>
    public class DanhSachGaraModel
    {
        public string STT { get; set; }
        public int id_gara { get; set; }
        public string Ten { get; set; }
        public string DiaChi { get; set; }
        public string SDT { get; set; }
        public string XepHang { get; set; }
        public double fontsize { get; set; }
    }
}
