using Xamarin.Forms;

namespace myvehicles.Interface
{
    public class portableImageSourceHandler
    {
        /// <summary>
        /// The image file of the app; the size is left to the view that shows it.
        /// </summary>
        public ImageSource LoadImage(string fileName, int width, int height)
        {
            return ImageSource.FromFile(fileName);
        }
    }
}
