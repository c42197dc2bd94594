/*
 * Builds the get-bills request for one card. The card id given at construction becomes the card-id
 * attribute of the root request element.
 */
namespace BackendLibrary.Backend.Network.Requests
{
    public class GetBillsRequest : Request
    {
        private readonly int _cardId;

        public GetBillsRequest(int cardId)
            : base("get-bills")
        {
            _cardId = cardId;
        }

        public override void Generate()
        {
            StartRequest();
            Writer.WriteAttribute("card-id", _cardId);
            EndRequest();
        }
    }
}
