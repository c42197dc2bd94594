namespace Frontend.Activities.Delivery.Helper
{
    /// <summary>
    /// The bitmaps of a delivery list's rows, up to a total size in kilobytes.
    /// </summary>
    class FastBitmapCache
    {
        /// <summary>
        /// Limit in kilobytes, fixed at construction.
        /// </summary>
        private readonly int _maxSizeKb;

        public FastBitmapCache(int maxSizeKb)
        {
            _maxSizeKb = maxSizeKb;
        }
    }
}
