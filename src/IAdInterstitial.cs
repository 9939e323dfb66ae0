namespace myvehicles
{
    /// <summary>
    /// The device's full-screen ad.
    /// </summary>
    public interface IAdInterstitial
    {
        void ShowAd();
    }
}
