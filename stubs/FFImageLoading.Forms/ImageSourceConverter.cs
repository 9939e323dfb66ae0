// Stand-in for the Xamarin.FFImageLoading.Forms package (FFImageLoading.Forms.ImageSourceConverter),
// which no registry here serves: a file name or URL becomes an ImageSource, as Xamarin.Forms' own converter does.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    [Xamarin.Forms.Xaml.TypeConversion(typeof(ImageSource))]
    public class ImageSourceConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            return new Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString(value);
        }
    }
}
