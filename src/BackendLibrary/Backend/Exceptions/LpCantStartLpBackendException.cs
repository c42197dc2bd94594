/*
 * Plain exception type with the standard empty, message and inner-exception constructors and no
 * additional fields or behaviour.
 */
using System;

namespace BackendLibrary.Backend.Exceptions
{
    public class LpCantStartLpBackendException : Exception
    {
        public LpCantStartLpBackendException()
        {
        }

        public LpCantStartLpBackendException(string message)
            : base(message)
        {
        }

        public LpCantStartLpBackendException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
