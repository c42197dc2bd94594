/*
 * Exception with the usual constructors; FailEventsHandler treats it like LpNoInternetException
 * and shows the internet-required message.
 */
using System;

namespace BackendLibrary.Backend.Exceptions
{
    public class LpNoResponseException : Exception
    {
        public LpNoResponseException()
        {
        }

        public LpNoResponseException(string message)
            : base(message)
        {
        }

        public LpNoResponseException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
