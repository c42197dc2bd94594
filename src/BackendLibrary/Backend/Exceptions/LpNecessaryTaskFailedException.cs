/*
 * Exception subclass whose only content is the standard three constructors, letting code catch
 * this failure separately from others.
 */
using System;

namespace BackendLibrary.Backend.Exceptions
{
    public class LpNecessaryTaskFailedException : Exception
    {
        public LpNecessaryTaskFailedException()
        {
        }

        public LpNecessaryTaskFailedException(string message)
            : base(message)
        {
        }

        public LpNecessaryTaskFailedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
