/*
 * Reads the outcome of a promo code check: a result string taken from an attribute, an optional
 * text, and whether the phone is confirmed. The last value is read only when the server sends a
 * phone-confirmation child.
 */
using System.Xml.Linq;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.Network.Responses
{
    public class CheckPromoCodeResponse : Response
    {
        /// <summary>
        /// accepted, retry или rejected.
        /// </summary>
        public string Result { get; private set; }
        public string ResultText { get; private set; }
        public PhoneConfirmation PhoneConfirmation { get; private set; }

        public CheckPromoCodeResponse(string responseString)
            : base(responseString)
        {
        }

        public override void Parse()
        {
            Result = RootElement.GetAttributeValue("result");
            ResultText = RootElement.GetCData("result-text");
            XElement phoneConfirmation = RootElement.Element("phone-confirmation");
            // A missing phone-confirmation element leaves PhoneConfirmation null, so callers must
            // check for null before reading the confirmation flag.
            PhoneConfirmation = phoneConfirmation == null ? null : new PhoneConfirmation(phoneConfirmation.Bool("is-confirmed"));
        }
    }
}
