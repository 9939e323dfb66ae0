using System.Collections.Generic;
using Xamarin.Forms.Maps;

namespace myvehicles.Interface
{
    /// <summary>
    /// The home map; CustomPins holds the same alert pins as Pins, with their alert type.
    /// </summary>
    public class CustomMap : Map
    {
        public List<CustomPin> CustomPins { get; set; } = new List<CustomPin>();
    }
}
