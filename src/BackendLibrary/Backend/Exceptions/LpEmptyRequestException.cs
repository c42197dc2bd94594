/*
 * Exception type with the three usual constructors: none, a message, or a message with an inner
 * exception.
 */
using System;

namespace BackendLibrary.Backend.Exceptions
{
    public class LpEmptyRequestException : Exception
    {
        public LpEmptyRequestException()
        {
        }

        public LpEmptyRequestException(string message)
            : base(message)
        {
        }

        public LpEmptyRequestException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
