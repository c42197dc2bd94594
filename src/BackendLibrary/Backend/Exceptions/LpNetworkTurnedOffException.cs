/*
 * Exception with the standard three constructors. DoRequestAndGetResponse returns one when both
 * Wi-Fi and cellular report off.
 */
using System;

namespace BackendLibrary.Backend.Exceptions
{
    public class LpNetworkTurnedOffException : Exception
    {
        public LpNetworkTurnedOffException()
        {
        }

        public LpNetworkTurnedOffException(string message)
            : base(message)
        {
        }

        public LpNetworkTurnedOffException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
