using Xamarin.Forms;

namespace myvehicles
{
    public class MainPage : ContentPage
    {
        public static double width_screen;
    }
}
