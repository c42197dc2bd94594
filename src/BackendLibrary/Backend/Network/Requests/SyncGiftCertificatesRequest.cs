/*
 * Builds the sync-gift-certificates request. Its only payload is the gift certificate version held
 * in the engine's model, read when Generate runs.
 */
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.Network.Requests
{
    public class SyncGiftCertificatesRequest : Request
    {
        public SyncGiftCertificatesRequest()
            : base("sync-gift-certificates")
        {
        }

        public override void Generate()
        {
            StartRequest();
            Writer.WriteAttribute("gift-certificates-version", Engine.Instance.Model.GiftCertificateVersion);
            EndRequest();
        }
    }
}
