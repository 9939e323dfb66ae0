namespace myvehicles.Model
{
    /// <summary>
    /// What the user books at the dealer: vehicle, date, planned km, service and the function name
    /// of the request.
    /// </summary>
    public class ThongTinXeBaoDuongModel
    {
        public string vehicle_string { get; set; }
        public string booking_date { get; set; }
        public decimal skudo_booking { get; set; }
        public string tendichvu { get; set; }
        public string gio { get; set; }
        public string lydonotnhan { get; set; }
        public string type { get; set; }
        public string functioncall { get; set; }
        public string baoduong { get; set; }
    }
}
