// Stand-in for Xamarin.Essentials' Geolocation and Location (the served package has no plain-.NET
// implementation; every device call throws). The device's GPS fix is read from MYVEHICLES_GPS ("lat,lon").
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Geolocation
    {
        /// <summary>
        /// The fix in MYVEHICLES_GPS, or null (no fix known) when it is unset or not "lat,lon".
        /// </summary>
        public static Task<Location> GetLastKnownLocationAsync()
        {
            Location location = null;
            var gps = Environment.GetEnvironmentVariable("MYVEHICLES_GPS");
            var parts = (gps ?? "").Split(',');
            if (parts.Length == 2
                && double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                && double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var lon))
            {
                location = new Location(lat, lon);
            }
            return Task.FromResult(location);
        }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }
}
