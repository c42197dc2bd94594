/*
 * Builds the change-city request, whose only payload is the city id selected in the engine's
 * model. The id is read when Generate runs, not at construction.
 */
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.Network.Requests
{
    public class ChangeCityRequest : Request
    {
        public ChangeCityRequest()
            : base("change-city")
        {
        }

        public override void Generate()
        {
            StartRequest();
            Writer.WriteAttribute("city-id", Engine.Instance.Model.SelectedCityId);
            EndRequest();
        }
    }
}
