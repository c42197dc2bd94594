/*
 * Builds a check-promo-code request that sends the promo code stored in the model as an attribute
 * of the root element.
 */
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.Network.Requests
{
    public class CheckPromoCodeRequest : Request
    {
        public CheckPromoCodeRequest()
            : base("check-promo-code")
        {
        }

        public override void Generate()
        {
            StartRequest();
            // Reads the code when Generate runs, not when the request is constructed.
            Writer.WriteAttribute("promo-code", Engine.Instance.Model.EnteredPromoCode);
            EndRequest();
        }
    }
}
