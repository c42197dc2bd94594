/*
 * Reads the digital code shown in place of a QR code from the root element's code attribute. The
 * code stays a string and is null when the attribute is absent.
 */
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.Network.Responses
{
    public class GetDigitalCodeForQrCodeResponse : Response
    {
        public string Code { get; private set; }

        public GetDigitalCodeForQrCodeResponse(string responseString)
            : base(responseString)
        {
        }

        public override void Parse()
        {
            Code = RootElement.GetAttributeValue("code");
        }
    }
}
