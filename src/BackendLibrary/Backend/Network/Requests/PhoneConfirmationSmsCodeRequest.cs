/*
 * Builds the request-phone-confirmation-sms-code request. The phone number goes into a CDATA child
 * element rather than an attribute, and a null phone writes no element.
 */
namespace BackendLibrary.Backend.Network.Requests
{
    public class PhoneConfirmationSmsCodeRequest : Request
    {
        private readonly string _phone;

        public PhoneConfirmationSmsCodeRequest(string phone)
            : base("request-phone-confirmation-sms-code")
        {
            _phone = phone;
        }

        public override void Generate()
        {
            StartRequest();
            Writer.WriteText("phone", _phone);
            EndRequest();
        }
    }
}
