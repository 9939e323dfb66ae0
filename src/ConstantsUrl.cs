/*
 * Holds the shared API base address, the maps key and a URL template built on the base address.
 */
using System;
using Xamarin.Forms;

namespace myvehicles
{
    public static class ConstantsUrl
    {
        public static string BaseAddress = Device.RuntimePlatform == Device.Android ? "https://api.vehicleportal.example" : "https://api.vehicleportal.example";
        public const string GoogleMapsApiKey =
            "YOUR_GOOGLE_MAPS_API_KEY";
        /// <summary>
        /// BaseAddress must be initialized first, which field order ensures;
        /// string.Format(ThinItemsUrl, 7) gives BaseAddress plus /api/thinItems/7.
        /// </summary>
        public static String ThinItemsUrl = ConstantsUrl.BaseAddress + "/api/thinItems/{0}";
    }
}
