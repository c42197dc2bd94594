/*
 * Reads the phone confirmation status from the root element's confirmation-status attribute as raw
 * text. Nothing maps it to an enum, so an unknown value passes straight through and a missing
 * attribute gives null.
 */
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.Network.Responses
{
    public class ConfirmPhoneResponse : Response
    {
        /// <summary>
        /// accepted, use-techsupport или rejected.
        /// </summary>
        public string ConfirmationStatus { get; private set; }

        public ConfirmPhoneResponse(string responseString)
            : base(responseString)
        {
        }

        public override void Parse()
        {
            ConfirmationStatus = RootElement.GetAttributeValue("confirmation-status");
        }
    }
}
