/*
 * Builds the confirm-phone request, carrying the code passed to the constructor as an attribute. A
 * null code leaves the attribute out, because WriteAttribute skips nulls.
 */
namespace BackendLibrary.Backend.Network.Requests
{
    public class ConfirmPhoneRequest : Request
    {
        private readonly string _code;

        public ConfirmPhoneRequest(string code)
            : base("confirm-phone")
        {
            _code = code;
        }

        public override void Generate()
        {
            StartRequest();
            Writer.WriteAttribute("code", _code);
            EndRequest();
        }
    }
}
