namespace myvehicles.ViewModels
{
    /// <summary>
    /// One row of the expense list: category, date and amount as shown ("-" for an expense).
    /// </summary>
    public class ChiTieuModel
    {
        public int id_chitieu { get; set; }
        public string noidung { get; set; }
        public string thoigian { get; set; }
        public string sotien { get; set; }
    }
}
