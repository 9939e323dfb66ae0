// Stand-in for Xamarin.Essentials' Geocoding and Placemark (the served package has no plain-.NET
// implementation). The phone's reverse geocoder is an online service; offline only the position is
// known, so the placemark carries the location and empty address parts.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Geocoding
    {
        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(double latitude, double longitude)
        {
            var placemark = new Placemark { Location = new Location(latitude, longitude) };
            return Task.FromResult<IEnumerable<Placemark>>(new[] { placemark });
        }
    }

    public class Placemark
    {
        public Location Location { get; set; }

        public string SubThoroughfare { get; set; } = "";

        public string Thoroughfare { get; set; } = "";

        public string SubLocality { get; set; } = "";

        public string SubAdminArea { get; set; } = "";

        public string AdminArea { get; set; } = "";
    }
}
