/*
 * Reads the server's verdict on a delivery order from the root element: whether it was accepted,
 * and a result text that is null when the result-text child is absent.
 */
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.Network.Responses
{
    public class AddDeliveryOrderResponse : Response
    {
        public bool Accepted { get; private set; }
        public string ResultText { get; private set; }

        public AddDeliveryOrderResponse(string responseString)
            : base(responseString)
        {
        }

        public override void Parse()
        {
            Accepted = RootElement.Bool("accepted");
            ResultText = RootElement.GetCData("result-text");
        }
    }
}
