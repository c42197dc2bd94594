/*
 * Exception subclass that adds nothing beyond the three standard constructors, so it is told apart
 * only by its type.
 */
using System;

namespace BackendLibrary.Backend.Exceptions
{
    public class LpWrongBytesForImageException : Exception
    {
        public LpWrongBytesForImageException()
        {
        }

        public LpWrongBytesForImageException(string message)
            : base(message)
        {
        }

        public LpWrongBytesForImageException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
