/*
 * Exception subclass with just the conventional constructors, carrying a message and optional
 * inner exception and nothing else.
 */
using System;

namespace BackendLibrary.Backend.Exceptions
{
    public class LpServiceUnavaliableException : Exception
    {
        public LpServiceUnavaliableException()
        {
        }

        public LpServiceUnavaliableException(string message)
            : base(message)
        {
        }

        public LpServiceUnavaliableException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
