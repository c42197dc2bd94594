/*
 * Builds the get-i18n request from the model's selected language id and the texts version the
 * client already holds. Both values are read at Generate time, so they reflect the current model.
 */
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.Network.Requests
{
    public class GetI18NRequest : Request
    {
        public GetI18NRequest()
            : base("get-i18n")
        {
        }

        public override void Generate()
        {
            StartRequest();
            Writer.WriteAttribute("language-id", Engine.Instance.Model.SelectedLanguageId);
            Writer.WriteAttribute("texts-version", Engine.Instance.Model.TextsVersion);
            EndRequest();
        }
    }
}
