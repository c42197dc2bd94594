/*
 * Reads the outcome of a form submission: a success flag, and a result text from the result-text
 * child that is null when that element is absent.
 */
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.Network.Responses
{
    public class SubmitFormResponse : Response
    {
        public bool Success { get; private set; }
        public string ResultText { get; private set; }

        public SubmitFormResponse(string responseString)
            : base(responseString)
        {
        }

        public override void Parse()
        {
            Success = RootElement.Bool("success");
            ResultText = RootElement.GetCData("result-text");
        }
    }
}
