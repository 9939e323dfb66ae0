/*
 * Plain property bag with no logic. Unset strings stay null, numbers stay zero, and each DateTime
 * stays DateTime.MinValue, so the JSON always holds every field.
 */
using System;

namespace myvehicles.Model
{
    /// <summary>
    /// A maintenance history record as sent to the dealer service (serialized to JSON).
    /// TOKEN_ID and token_id are two different fields of that request.
    /// </summary>
    public class LichSuBaoDuongModel
    {
        public string tien_to { get; set; }
        public string phone_id { get; set; }
        public string num_serial { get; set; }
        public string log_uid { get; set; }
        public string status { get; set; }
        /// <summary>
        /// This is non-nullable, so a record built without it carries DateTime.MinValue rather than
        /// an absent value.
        /// </summary>
        public DateTime date_revervation { get; set; }
        public decimal mile_reservation { get; set; }
        public string service { get; set; }
        public string hour { get; set; }
        public string reason { get; set; }
        public string type { get; set; }
        public string DIS_odo { get; set; }
        public string tendung { get; set; }
        public DateTime LOG_ADD { get; set; }
        public string MNTMH_ODO { get; set; }
        public DateTime MNTMH_NGAY { get; set; }
        public string myvehicles_function { get; set; }
        public string TOKEN_ID { get; set; }
        /// <summary>
        /// RegisterDataModel holds id_iot as a string, so filling this int from it needs a parse.
        /// </summary>
        public int ID_IOT { get; set; }
        public string id_app { get; set; }
        public string id_dealer_dichvu { get; set; }
        public string bien_so { get; set; }
        public string vehicle_string { get; set; }
        public string y_kien { get; set; }
        public decimal mile_last { get; set; }
        public DateTime date_last { get; set; }
        public string dia_chi { get; set; }
        public string dealer { get; set; }
        public string ly_do { get; set; }
        public string ServiceID { get; set; }
        public string ServiceName { get; set; }
        public string token_id { get; set; }
        public string ten_dong_xe { get; set; }
        public string ten_hang_xe { get; set; }
        public string trang_thai_dang_ky { get; set; }
        /// <summary>
        /// RegisterDataModel holds waiting_time as a string, so filling this from it needs a parse
        /// too.
        /// </summary>
        public int waiting_time { get; set; }
        public DateTime start_time { get; set; }
        public string user_phone { get; set; }
        public DateTime LICH_SU_LAN_TRUOC { get; set; }
        public int SERVICE_HISTORY_ID { get; set; }
        public string DEALER_CODE { get; set; }
        public string TenDangNhap { get; set; }
        public string MatKhau { get; set; }
        public string MaNhanVien { get; set; }
    }
}
