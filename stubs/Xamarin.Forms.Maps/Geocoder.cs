// Stand-in for the Xamarin.Forms.Maps package (Geocoder), which no registry here serves. The phone's
// reverse geocoder needs an online service; here the only address a position has is its coordinates.
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Forms.Maps
{
    public class Geocoder
    {
        public Task<IEnumerable<string>> GetAddressesForPositionAsync(Position position)
        {
            var diaChi = string.Format(CultureInfo.InvariantCulture, "{0:F6}, {1:F6}", position.Latitude, position.Longitude);
            return Task.FromResult<IEnumerable<string>>(new[] { diaChi });
        }
    }
}
