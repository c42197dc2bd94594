/*
 * Exception subclass with no extra members, offering the customary three constructors so it can be
 * raised and caught by type.
 */
using System;

namespace BackendLibrary.Backend.Exceptions
{
    public class LpEmptyClientIdException : Exception
    {
        public LpEmptyClientIdException()
        {
        }

        public LpEmptyClientIdException(string message)
            : base(message)
        {
        }

        public LpEmptyClientIdException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
