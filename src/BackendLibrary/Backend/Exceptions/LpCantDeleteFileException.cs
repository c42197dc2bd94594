/*
 * Exception subclass with only the standard empty, message and message-plus-inner constructors; it
 * carries no extra data.
 */
using System;

namespace BackendLibrary.Backend.Exceptions
{
    public class LpCantDeleteFileException : Exception
    {
        public LpCantDeleteFileException()
        {
        }

        public LpCantDeleteFileException(string message)
            : base(message)
        {
        }

        public LpCantDeleteFileException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
