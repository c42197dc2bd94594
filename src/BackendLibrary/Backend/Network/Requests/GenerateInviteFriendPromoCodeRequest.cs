/*
 * Builds a generate-invite-friend-promo-code request that holds only the common root attributes
 * written by StartRequest.
 */
namespace BackendLibrary.Backend.Network.Requests
{
    public class GenerateInviteFriendPromoCodeRequest : Request
    {
        public GenerateInviteFriendPromoCodeRequest()
            : base("generate-invite-friend-promo-code")
        {
        }

        public override void Generate()
        {
            StartRequest();
            EndRequest();
        }
    }
}
