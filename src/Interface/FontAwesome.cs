namespace myvehicles.Interface
{
    /// <summary>
    /// Glyphs of the "FontAwesome5Solid" font.
    /// </summary>
    public static class FontAwesome
    {
        public static class WebFont
        {
            public const string EllipsisV = "\uf142";
        }
    }
}
