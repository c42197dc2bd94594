/*
 * Exception type adding nothing to Exception apart from the three conventional constructors, so
 * catching by type is its purpose.
 */
using System;

namespace BackendLibrary.Backend.Exceptions
{
    public class LpCantSaveFileException : Exception
    {
        public LpCantSaveFileException()
        {
        }

        public LpCantSaveFileException(string message)
            : base(message)
        {
        }

        public LpCantSaveFileException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
