/*
 * Reads the status of an SMS code request from the root element's confirmation-status attribute.
 * It is kept as raw text, so callers compare it with the listed string values, and a missing
 * attribute gives null.
 */
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.Network.Responses
{
    public class PhoneConfirmationGetSmsCodeResponse : Response
    {
        /// <summary>
        /// accepted, use-techsupport или phone-exists.
        /// </summary>
        public string ConfirmationStatus { get; private set; }

        public PhoneConfirmationGetSmsCodeResponse(string responseString)
            : base(responseString)
        {
        }

        public override void Parse()
        {
            ConfirmationStatus = RootElement.GetAttributeValue("confirmation-status");
        }
    }
}
