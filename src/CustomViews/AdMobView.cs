namespace myvehicles.CustomViews
{
    /// <summary>
    /// The banner as the views' XAML names it (xmlns myvehicles.CustomViews).
    /// </summary>
    public class AdMobView : myvehicles.AdMobView
    {
    }
}
