/*
 * Marker exception type with no members of its own, just the three usual constructors passing
 * through to Exception.
 */
using System;

namespace BackendLibrary.Backend.Exceptions
{
    public class LpCantLoadFileException : Exception
    {
        public LpCantLoadFileException()
        {
        }

        public LpCantLoadFileException(string message)
            : base(message)
        {
        }

        public LpCantLoadFileException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
