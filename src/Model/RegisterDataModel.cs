namespace myvehicles.Model
{
    /// <summary>
    /// The dealer booking record the maintenance screen was opened with: the vehicle, the dealer
    /// and the booking fields that are copied into LichSuBaoDuongModel.
    /// </summary>
    public class RegisterDataModel
    {
        public string ten_dong_xe { get; set; }
        public string ten_hang_xe { get; set; }
        public string bien_so { get; set; }
        public string domain_host { get; set; }
        public string dealer { get; set; }
        public string dealer_address { get; set; }
        public string realodo { get; set; }
        public string id_iot { get; set; }
        public string waiting_time { get; set; }
        public string TOKEN_ID { get; set; }
        public string ServiceID { get; set; }
        public string ServiceName { get; set; }
        public string status { get; set; }
        public string vehicle_string { get; set; }
        public string trang_thai_dang_ky { get; set; }
        public string num_serial { get; set; }
        public string type { get; set; }
        public string service { get; set; }
        public string hour { get; set; }
        public string reson { get; set; }
        public string TenDangNhap { get; set; }
        public string MatKhau { get; set; }
    }
}
