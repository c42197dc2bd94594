/*
 * Exception that can carry a server Response object. Only the Response constructor sets that
 * field; with the message constructors it stays null.
 */
using System;

namespace BackendLibrary.Backend.Exceptions
{
    public class LpUnexpectedResponseException : Exception
    {
        public Network.Responses.Response Response;

        public LpUnexpectedResponseException(Network.Responses.Response response)
        {
            Response = response;
        }

        public LpUnexpectedResponseException(string message)
            : base(message)
        {
        }

        public LpUnexpectedResponseException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
