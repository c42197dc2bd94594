/*
 * Builds the server text set from the version on the root and a dictionary that maps each text key
 * to its value.
 */
using System.Linq;
using BackendLibrary.Backend.Network.ResponseParser;
using BackendLibrary.TextsFolder;

namespace BackendLibrary.Backend.Network.Responses
{
    /// <summary>
    /// &lt;response type="get-i18n" version="…"&gt;&lt;texts&gt;&lt;text key="OK"&gt;&lt;value&gt;…&lt;/value&gt;&lt;/text&gt;…
    /// </summary>
    public class GetI18NResponse : Response
    {
        public ServerTexts ServerTexts { get; private set; }

        public GetI18NResponse(string responseString)
            : base(responseString)
        {
        }

        public override void Parse()
        {
            // ToDictionary throws when a text has no key attribute or when two texts share a key,
            // so one such entry fails the whole response. A missing value element only gives a
            // null value.
            ServerTexts = new ServerTexts(RootElement.Long("version"), RootElement.Items("texts", text => text)
                .ToDictionary(text => text.GetAttributeValue("key"), text => text.GetCData("value")));
        }
    }
}
