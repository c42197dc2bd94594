/*
 * Marker exception with no extra members, supplying the three usual constructors so this failure
 * can be distinguished by type.
 */
using System;

namespace BackendLibrary.Backend.Exceptions
{
    public class LpOptionalTaskFailedException : Exception
    {
        public LpOptionalTaskFailedException()
        {
        }

        public LpOptionalTaskFailedException(string message)
            : base(message)
        {
        }

        public LpOptionalTaskFailedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
