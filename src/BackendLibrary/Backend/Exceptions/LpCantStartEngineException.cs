/*
 * Exception subclass with no extra state; its three constructors forward nothing more than a
 * message and optional inner exception.
 */
using System;

namespace BackendLibrary.Backend.Exceptions
{
    public class LpCantStartEngineException : Exception
    {
        public LpCantStartEngineException()
        {
        }

        public LpCantStartEngineException(string message)
            : base(message)
        {
        }

        public LpCantStartEngineException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
