/*
 * Exception subclass adding no state; it offers only the empty, message and
 * message-plus-inner-exception constructors.
 */
using System;

namespace BackendLibrary.Backend.Exceptions
{
    public class LpNoInternetException : Exception
    {
        public LpNoInternetException()
        {
        }

        public LpNoInternetException(string message)
            : base(message)
        {
        }

        public LpNoInternetException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
