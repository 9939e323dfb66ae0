using Xamarin.Forms;

namespace myvehicles.ViewModels
{
    /// <summary>
    /// One row of a vehicle's maintenance list; id_baoduong 0 is the inspection row.
    /// </summary>
    public class BaoDuongModel
    {
        public int id_baoduong { get; set; }
        public string Ten { get; set; }
        public string ThoiGian_BatDau { get; set; }
        public string Km_BatDau { get; set; }
        public string ThoiGian_Han { get; set; }
        public string Km_Han { get; set; }
        public Color MauGhiChu { get; set; }
        public string GhiChu { get; set; }
        public double fonsize { get; set; }
        public double rowheight { get; set; }
        public double rowheight2 { get; set; }
    }
}
