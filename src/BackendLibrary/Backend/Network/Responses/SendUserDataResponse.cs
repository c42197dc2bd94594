/*
 * Reads whether the server took the user data from the root's result flag. The response carries
 * nothing else.
 */
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.Network.Responses
{
    public class SendUserDataResponse : Response
    {
        public bool Result { get; private set; }

        public SendUserDataResponse(string responseString)
            : base(responseString)
        {
        }

        public override void Parse()
        {
            Result = RootElement.Bool("result");
        }
    }
}
