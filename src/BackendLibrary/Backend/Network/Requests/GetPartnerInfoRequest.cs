/*
 * Builds the get-partner-info request, which reports the version of partner info the client
 * already holds.
 */
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.Network.Requests
{
    public class GetPartnerInfoRequest : Request
    {
        public GetPartnerInfoRequest()
            : base("get-partner-info")
        {
        }

        public override void Generate()
        {
            StartRequest();
            // When no partner info has been loaded yet, version 0 is sent instead of reading
            // Version from null.
            Writer.WriteAttribute("partner-info-version",
                Engine.Instance.Model.PartnerInfo == null ? 0 : Engine.Instance.Model.PartnerInfo.Version);
            EndRequest();
        }
    }
}
