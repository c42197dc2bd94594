/*
 * Exception subclass with no extra state, only the standard constructors for message and optional
 * inner exception.
 */
using System;

namespace BackendLibrary.Backend.Exceptions
{
    public class LpUnknownTypeException : Exception
    {
        public LpUnknownTypeException()
        {
        }

        public LpUnknownTypeException(string message)
            : base(message)
        {
        }

        public LpUnknownTypeException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
