/*
 * Holds one yellow spinner as the view's whole content; ShowLoading makes it visible and running,
 * and HideLoading stops and hides it.
 */
using Xamarin.Forms;

namespace myvehicles.Models
{
    /// <summary>
    /// A container that shows a spinner while something loads.
    /// </summary>
    public class LoadingContainerView : ContentView
    {
        readonly ActivityIndicator imgLoading = new ActivityIndicator { Color = Color.Yellow, IsVisible = false };

        public LoadingContainerView()
        {
            Content = imgLoading;
        }

        public void ShowLoading()
        {
            imgLoading.IsVisible = true;
            imgLoading.IsRunning = true;
        }

        public void HideLoading()
        {
            // Calling this twice, or before ShowLoading, leaves the spinner stopped and hidden.
            imgLoading.IsRunning = false;
            imgLoading.IsVisible = false;
        }
    }
}
