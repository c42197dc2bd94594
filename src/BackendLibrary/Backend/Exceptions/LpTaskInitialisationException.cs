/*
 * Exception type with no additional fields, only the empty, message and
 * message-plus-inner-exception constructors.
 */
using System;

namespace BackendLibrary.Backend.Exceptions
{
    public class LpTaskInitialisationException : Exception
    {
        public LpTaskInitialisationException()
        {
        }

        public LpTaskInitialisationException(string message)
            : base(message)
        {
        }

        public LpTaskInitialisationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
