/*
 * Exception with the three standard constructors. LpUnhandledExceptionHandler builds one from a
 * source and exception text for logging.
 */
using System;

namespace BackendLibrary.Backend.Exceptions
{
    public class LpUnhandledException : Exception
    {
        public LpUnhandledException()
        {
        }

        public LpUnhandledException(string message)
            : base(message)
        {
        }

        public LpUnhandledException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
