namespace myvehicles.Model
{
    /// <summary>
    /// The dealer service's answer to a booking: error_code "0" (booked, booking_id set), "-1"
    /// (app outdated), "-2" (version outdated) or another code with error_mess.
    /// </summary>
    public class GetJsonPostIotBaoDuong
    {
        public string error_code { get; set; }
        public string booking_id { get; set; }
        public string error_mess { get; set; }
    }
}
