namespace myvehicles.Models
{
    /// <summary>
    /// One answer of the data service: Id is null when the request failed, otherwise "1" or a
    /// result code; name holds a JSON DataTable or a single value.
    /// </summary>
    public class ThinItem
    {
        public string Id { get; set; }
        public string name { get; set; }
    }
}
