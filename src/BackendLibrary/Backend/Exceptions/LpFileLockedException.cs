/*
 * Exception type with no members of its own, offering empty, message and
 * message-with-inner-exception constructors.
 */
using System;

namespace BackendLibrary.Backend.Exceptions
{
    public class LpFileLockedException : Exception
    {
        public LpFileLockedException()
        {
        }

        public LpFileLockedException(string message)
            : base(message)
        {
        }

        public LpFileLockedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
