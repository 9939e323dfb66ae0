namespace myvehicles.StaticClasses
{
    public static class Admob_id
    {
        /// <summary>
        /// AdMob's public test banner unit.
        /// </summary>
        public static string id_banner = "ca-app-pub-3940256099942544/6300978111";
    }
}
