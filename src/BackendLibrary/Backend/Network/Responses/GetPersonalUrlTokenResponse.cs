/*
 * Reads a personal token and its URL from two attributes on the root. Each is null when absent,
 * and nothing checks that both arrived together.
 */
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.Network.Responses
{
    public class GetPersonalUrlTokenResponse : Response
    {
        public string Token { get; private set; }
        public string Url { get; private set; }

        public GetPersonalUrlTokenResponse(string responseString)
            : base(responseString)
        {
        }

        public override void Parse()
        {
            Token = RootElement.GetAttributeValue("token");
            Url = RootElement.GetAttributeValue("url");
        }
    }
}
