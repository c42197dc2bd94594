using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.LogFolder;

namespace Frontend.Helpers
{
    /// <summary>
    /// Google Analytics tracker of the application: the Google Analytics SDK is not linked, so the hits go to the log.
    /// </summary>
    public class LpGoogleAnalyticsTracker : ILpGoogleAnalyticsTracker
    {
        /// <summary>
        /// Each call only writes one info line to the log, such as "GA event: menu / open / cart /
        /// 1".
        /// </summary>
        public void SendEvent(string category, string action, string label, int value)
        {
            LpLogger.LOG_I("GA event: " + category + " / " + action + " / " + label + " / " + value);
        }

        public void SendScreenView(string screenName)
        {
            LpLogger.LOG_I("GA screen view: " + screenName);
        }

        public void SetCustomDimension(int index, string value)
        {
            LpLogger.LOG_I("GA custom dimension " + index + ": " + value);
        }
    }
}
