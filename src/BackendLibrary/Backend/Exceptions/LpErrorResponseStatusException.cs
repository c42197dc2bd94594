/*
 * Exception carrying an HTTP status in Code. Only the status constructor sets it; after the
 * message constructors Code keeps its default value of zero.
 */
using System;
using System.Net;

namespace BackendLibrary.Backend.Exceptions
{
    public class LpErrorResponseStatusException : Exception
    {
        public HttpStatusCode Code { get; }

        public LpErrorResponseStatusException(HttpStatusCode code)
        {
            Code = code;
        }

        public LpErrorResponseStatusException(string message) : base(message)
        {
        }

        public LpErrorResponseStatusException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
