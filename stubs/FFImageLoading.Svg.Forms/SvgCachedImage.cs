// Stand-in for the Xamarin.FFImageLoading.Svg.Forms package (FFImageLoading.Svg.Forms.SvgCachedImage),
// which no registry here serves: a CachedImage whose bindable Source may name an SVG; nothing is drawn.
using FFImageLoading.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : CachedImage
    {
    }
}
