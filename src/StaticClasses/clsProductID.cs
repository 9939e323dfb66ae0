namespace myvehicles.StaticClasses
{
    /// <summary>
    /// Store ids of the in-app products.
    /// </summary>
    public static class clsProductID
    {
        public static string skipAdsId = "myvehicles.skipads";
        public static string proId = "myvehicles.pro";
    }
}
