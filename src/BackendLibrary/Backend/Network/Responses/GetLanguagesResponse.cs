/*
 * Reads the text that asks for a language and the list of languages, each built from its id and
 * name. The shape matches the city list in GetCitiesResponse, minus districts.
 */
using System.Collections.Generic;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.Network.Responses
{
    public class GetLanguagesResponse : Response
    {
        public string TextToAskLanguage { get; private set; }
        public List<Language> Languages { get; private set; }

        public GetLanguagesResponse(string responseString)
            : base(responseString)
        {
        }

        public override void Parse()
        {
            TextToAskLanguage = RootElement.GetCData("text-to-ask-language");
            Languages = RootElement.Items("languages", language => new Language(language.Int("id"), language.GetCData("name")));
        }
    }
}
