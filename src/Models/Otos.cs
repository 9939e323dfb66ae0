namespace myvehicles.Models
{
    /// <summary>
    /// A car of the user's account.
    /// </summary>
    public class Otos
    {
        public int IdOto { get; set; }
    }
}
