using Xamarin.Forms.Maps;

namespace myvehicles.Interface
{
    /// <summary>
    /// A pin of a user-reported alert: loai is the alert type (1..8), Name its text.
    /// </summary>
    public class CustomPin : Pin
    {
        public int loai { get; set; }
        public string Name { get; set; }
    }
}
