namespace BackendLibrary.Backend.Utils.Messages
{
    /// <summary>
    /// Трекер Google Analytics платформы: отправляет хиты, которые строит GoogleAnalytics.
    /// </summary>
    public interface ILpGoogleAnalyticsTracker
    {
        void SendEvent(string category, string action, string label, int value);

        void SendScreenView(string screenName);

        /// <summary>
        /// index selects the custom dimension slot, and value is the text stored in it.
        /// </summary>
        void SetCustomDimension(int index, string value);
    }
}
