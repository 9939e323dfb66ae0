namespace myvehicles.Model
{
    /// <summary>
    /// The dealer service's answer to a history update: error_code and its message.
    /// </summary>
    public class UpdateLichSuBaoDuongResponseModel
    {
        public string error_code { get; set; }
        public string error_mess { get; set; }
    }
}
