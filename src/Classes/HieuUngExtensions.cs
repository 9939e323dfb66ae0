using System.Threading.Tasks;
using Xamarin.Forms;

namespace myvehicles.Classes
{
    public static class HieuUngExtensions
    {
        /// <summary>
        /// Moves the view vertically from fromY to toY (TranslationY) over length milliseconds.
        /// </summary>
        public static Task TranslationYTo(this VisualElement view, double fromY, double toY, uint length, Easing easing)
        {
            view.TranslationY = fromY;
            return view.TranslateTo(view.TranslationX, toY, length, easing);
        }
    }
}
