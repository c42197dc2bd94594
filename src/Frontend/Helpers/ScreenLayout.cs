namespace Frontend.Helpers
{
    /// <summary>
    /// The screen size bits of Configuration.ScreenLayout.
    /// </summary>
    public static class ScreenLayout
    {
        /// <summary>
        /// Configuration.ScreenLayout &amp; SizeMask equal to SizeSmall means a small screen.
        /// </summary>
        public const int SizeMask = 0x0f;
        public const int SizeSmall = 1;
    }
}
