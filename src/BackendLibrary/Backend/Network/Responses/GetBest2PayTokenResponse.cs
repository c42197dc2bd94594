/*
 * Reads the payment token from the root element's token attribute as a string. Token is null when
 * the server omits the attribute.
 */
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.Network.Responses
{
    public class GetBest2PayTokenResponse : Response
    {
        public string Token { get; private set; }

        public GetBest2PayTokenResponse(string responseString)
            : base(responseString)
        {
        }

        public override void Parse()
        {
            Token = RootElement.GetAttributeValue("token");
        }
    }
}
