// Stand-in for the interstitial ad manager of the OBD add-car program (another program of the
// same maker). Its ad network is not there, so no ad is shown.
namespace myvehicles.Models
{
    public static class AdManager
    {
        /// <summary>
        /// Shows an interstitial when its interval has passed; true when one was shown.
        /// </summary>
        public static bool CropAdInterval()
        {
            return false;
        }
    }
}
