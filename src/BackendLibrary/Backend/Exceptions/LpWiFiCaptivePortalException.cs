/*
 * Exception type without additional members, offering empty, message and message-plus-inner
 * constructors for catching by type.
 */
using System;

namespace BackendLibrary.Backend.Exceptions
{
    public class LpWiFiCaptivePortalException : Exception
    {
        public LpWiFiCaptivePortalException()
        {
        }

        public LpWiFiCaptivePortalException(string message)
            : base(message)
        {
        }

        public LpWiFiCaptivePortalException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
