/*
 * Defines a Xamarin.Forms view with a transparent background that carries a banner size picked
 * from a fixed list.
 */
using Xamarin.Forms;

namespace myvehicles
{
    public class AdBanner : View
    {
        /// <summary>
        /// Unless set, this is Standardbanner, the enum's zero value.
        /// </summary>
        public Sizes Size { get; set; }

        public AdBanner()
        {
            BackgroundColor = Color.Transparent;
        }

        public enum Sizes
        {
            Standardbanner,
            LargeBanner,
            MediumRectangle,
            FullBanner,
            Leaderboard, 
            SmartBannerPortrait
        }              
    }
}
