// Stand-in for the servers' partner database: the plain data file (partner.xml) the stand-in answers from.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Servers
{
    public sealed class PartnerData
    {
        public readonly XElement Root;

        public PartnerData(string file)
        {
            Root = XElement.Load(file);
        }

        public IEnumerable<string> LoyaltyServers => Root.Element("loyalty-servers").Elements("server").Select(s => (string)s.Attribute("url"));

        /// <summary>Where the app posts loyalty requests: every loyalty server and the user-data server.</summary>
        public IEnumerable<string> LoyaltyPostAddresses =>
            LoyaltyServers.Select(s => s + "/PhoneServerSec/v2").Append((string)Root.Element("sync").Attribute("user-data-server-address"));

        public string ExternalIntegrationUrl => (string)Root.Descendants("external-integration").FirstOrDefault()?.Attribute("server-url");

        public string PaymentProcessingUrl => (string)Root.Element("sync").Attribute("pp-server-address");

        public IEnumerable<string> ImageServers => Root.Descendants("image-server").Select(s => (string)s.Attribute("url"));

        /// <summary>Every image the data names (image-url attributes).</summary>
        public IEnumerable<string> Images => Root.Descendants().Select(e => (string)e.Attribute("image-url")).Where(url => url != null);

        public int SmsCodeLength => (int)Root.Descendants("external-sms-validation-settings").First().Attribute("sms-code-min-length");

        public string Text(string key)
        {
            return Root.Element("server-texts").Elements("text").First(t => (string)t.Attribute("key") == key).Value;
        }
    }

    public static class Xml
    {
        /// <summary>Every answer of the loyalty, external-integration and payment-processing servers: &lt;response type="…"&gt;.</summary>
        public static string Reply(string type, params object[] content)
        {
            return new XElement("response", new XAttribute("type", type), content).ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>&lt;name value="…"/&gt;</summary>
        public static XElement Tag(string name, object value)
        {
            return new XElement(name, new XAttribute("value", value));
        }

        public static XElement Message(string text)
        {
            return text == null ? null : new XElement("message", new XCData(text));
        }
    }
}
