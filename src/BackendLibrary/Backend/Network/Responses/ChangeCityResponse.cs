/*
 * Reads the public id and client id that come back after a city change, both from the root
 * element. ClientId is null when the client-id attribute is missing.
 */
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.Network.Responses
{
    public class ChangeCityResponse : Response
    {
        public int PublicId { get; private set; }
        public string ClientId { get; private set; }

        public ChangeCityResponse(string responseString)
            : base(responseString)
        {
        }

        public override void Parse()
        {
            PublicId = RootElement.Int("public-id");
            ClientId = RootElement.GetAttributeValue("client-id");
        }
    }
}
