/*
 * Builds a get-digital-code-for-qrcode request that carries the QR string passed to the
 * constructor under the name qr-string, written with WriteText rather than as an attribute.
 */
namespace BackendLibrary.Backend.Network.Requests
{
    public class GetDigitalCodeForQrCodeRequest : Request
    {
        private readonly string _qrString;

        public GetDigitalCodeForQrCodeRequest(string qrString)
            : base("get-digital-code-for-qrcode")
        {
            _qrString = qrString;
        }

        public override void Generate()
        {
            StartRequest();
            Writer.WriteText("qr-string", _qrString);
            EndRequest();
        }
    }
}
