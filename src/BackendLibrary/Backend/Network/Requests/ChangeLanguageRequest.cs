/*
 * Builds the change-language request, whose only payload is the language id selected in the
 * engine's model. The id is read when Generate runs, not at construction.
 */
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.Network.Requests
{
    public class ChangeLanguageRequest : Request
    {
        public ChangeLanguageRequest()
            : base("change-language")
        {
        }

        public override void Generate()
        {
            StartRequest();
            Writer.WriteAttribute("language-id", Engine.Instance.Model.SelectedLanguageId);
            EndRequest();
        }
    }
}
