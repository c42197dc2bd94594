/*
 * Exception subclass that adds no members beyond the three standard constructors, so handlers can
 * identify this failure by its type.
 */
using System;

namespace BackendLibrary.Backend.Exceptions
{
    public class LpCantCreateImageException : Exception
    {
        public LpCantCreateImageException()
        {
        }

        public LpCantCreateImageException(string message)
            : base(message)
        {
        }

        public LpCantCreateImageException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
