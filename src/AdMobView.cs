/*
 * Defines a Xamarin.Forms view whose ad unit id is a bindable property, so XAML or data binding
 * can set it.
 */
using Xamarin.Forms;

namespace myvehicles
{
    public class AdMobView : View
    {
        /// <summary>
        /// Starts as an empty string rather than null until a value is set.
        /// </summary>
        public static readonly BindableProperty AdUnitIdProperty = BindableProperty.Create(
    propertyName: "AdUnitId",
    returnType: typeof(string),
    declaringType: typeof(AdMobView),
    defaultValue: string.Empty
);

        public string AdUnitId
        {
            get { return (string)GetValue(AdUnitIdProperty); }
            set { SetValue(AdUnitIdProperty, value); }
        }
    }
}
