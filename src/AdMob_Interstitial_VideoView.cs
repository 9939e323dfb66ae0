/*
 * Defines a separate Xamarin.Forms view with its own bindable ad unit id, used the same way as
 * AdMobView's.
 */
using Xamarin.Forms;

namespace myvehicles
{
    public class AdMob_Interstitial_VideoView : View
    {
        /// <summary>
        /// Uses this class as the declaring type, so this property is separate from AdMobView's
        /// property of the same name.
        /// </summary>
        public static readonly BindableProperty AdUnitIdProperty = BindableProperty.Create(
    propertyName: "AdUnitId",
    returnType: typeof(string),
    declaringType: typeof(AdMob_Interstitial_VideoView),
    defaultValue: string.Empty
);

        public string AdUnitId
        {
            get { return (string)GetValue(AdUnitIdProperty); }
            set { SetValue(AdUnitIdProperty, value); }
        }
    }
}
