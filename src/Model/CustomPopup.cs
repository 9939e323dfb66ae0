using Xamarin.Forms;

namespace myvehicles.Model
{
    /// <summary>
    /// The modal page shown when the dealer service says the app or its version is outdated.
    /// </summary>
    public class CustomPopup : ContentPage
    {
        public CustomPopup()
        {
            Content = new Label
            {
                Text = "Phiên bản của bạn đã cũ, vui lòng tải phiên bản mới",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
        }
    }
}
