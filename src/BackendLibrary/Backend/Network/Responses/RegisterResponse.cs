/*
 * Reads the registration result from the root element into flat properties: the acceptance and its
 * rejection reason, the client's ids, the server and first-install timestamps, and the language
 * and city settings. Every value is read on its own, so a rejected response still runs all of the
 * reads.
 */
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.Network.Responses
{
    public class RegisterResponse : Response
    {
        public bool Accepted { get; private set; }
        public string RejectedReason { get; private set; }
        public string ClientId { get; private set; }
        public int PublicId { get; private set; }
        public long CurrentServerTimestamp { get; private set; }
        public bool FirstInstall { get; private set; }
        public long FirstInstallTimestamp { get; private set; }
        public bool MultiLanguage { get; private set; }
        public int SelectedLanguageId { get; private set; }
        public bool MultiCity { get; private set; }
        public int SelectedCityId { get; private set; }

        public RegisterResponse(string responseString)
            : base(responseString)
        {
        }

        public override void Parse()
        {
            Accepted = RootElement.Bool("accepted");
            // RejectedReason is read whatever Accepted holds, and it stays null when the
            // rejected-reason element is absent.
            RejectedReason = RootElement.GetCData("rejected-reason");
            ClientId = RootElement.GetAttributeValue("client-id");
            PublicId = RootElement.Int("public-id");
            CurrentServerTimestamp = RootElement.Long("current-server-timestamp");
            FirstInstall = RootElement.Bool("first-install");
            FirstInstallTimestamp = RootElement.Long("first-install-timestamp");
            MultiLanguage = RootElement.Bool("multi-language");
            SelectedLanguageId = RootElement.Int("selected-language-id");
            MultiCity = RootElement.Bool("multi-city");
            SelectedCityId = RootElement.Int("selected-city-id");
        }
    }
}
