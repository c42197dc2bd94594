/*
 * Builds a get-personal-url-token request whose token-type attribute is the string given to the
 * constructor, written unchanged.
 */
namespace BackendLibrary.Backend.Network.Requests
{
    public class GetPersonalUrlTokenRequest : Request
    {
        private readonly string _tokenType;

        public GetPersonalUrlTokenRequest(string tokenType)
            : base("get-personal-url-token")
        {
            _tokenType = tokenType;
        }

        public override void Generate()
        {
            StartRequest();
            Writer.WriteAttribute("token-type", _tokenType);
            EndRequest();
        }
    }
}
