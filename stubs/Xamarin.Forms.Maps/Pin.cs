// Stand-in for the Xamarin.Forms.Maps package (Pin, PinType), which no registry here serves.
namespace Xamarin.Forms.Maps
{
    public class Pin : Element
    {
        public string Label { get; set; }

        public string Address { get; set; }

        public PinType Type { get; set; }

        public Position Position { get; set; }
    }

    public enum PinType
    {
        Generic,
        Place,
        SavedPin,
        SearchResult
    }
}
