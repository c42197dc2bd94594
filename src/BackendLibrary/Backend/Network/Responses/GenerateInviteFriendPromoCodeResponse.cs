/*
 * Reads a generated invite promo code and its expiry timestamp from the root element. The base
 * constructor has already parsed the XML and calls Parse, so both properties are set before the
 * empty constructor body runs.
 */
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.Network.Responses
{
    public class GenerateInviteFriendPromoCodeResponse : Response
    {
        public int Code { get; private set; }
        public long ExpirationTimestamp { get; private set; }

        public GenerateInviteFriendPromoCodeResponse(string responseString)
            : base(responseString)
        {
        }

        public override void Parse()
        {
            Code = RootElement.Int("code");
            ExpirationTimestamp = RootElement.Long("expiration-timestamp");
        }
    }
}
