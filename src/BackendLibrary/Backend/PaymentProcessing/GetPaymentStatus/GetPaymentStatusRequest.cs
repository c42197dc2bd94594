/*
 * Builds the XML body of a get-payment-status request, which asks for the state of one payment and
 * says whether its card should be kept. Generate writes every element by hand, so the serializer
 * attributes on the class do not shape its output.
 */
using System.Xml.Serialization;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.LogFolder;
using System.Xml;
using System.Text;

namespace BackendLibrary.Backend.PaymentProcessing.GetPaymentStatus
{
    [XmlRoot(ElementName = "get-payment-status")]
    public class GetPaymentStatusRequest
    {
        [XmlAttribute(AttributeName = "public-client-id")]
        public int PublicClientId { get; set; }

        [XmlAttribute(AttributeName = "client-login")]
        public string ClientLogin { get; set; }

        [XmlElement(ElementName = "remember-bank-card")]
        public bool RememberBankCard { get; set; }

        [XmlElement(ElementName = "payment-id")]
        public int PaymentId { get; set; }



        /// <summary>
        /// The identity attributes come from Engine.Instance.Model, not from PublicClientId and
        /// ClientLogin, so setting those properties does not change the output.
        /// </summary>
        public string Generate()
        {
            var stringBuilder = new StringBuilder();
            var writer = XmlWriter.Create(stringBuilder);

            writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");

            writer.WriteStartElement("get-payment-status");

            writer.WriteAttributeString("public-client-id", Engine.Instance.Model.PublicId.ToString());
            writer.WriteAttributeString("client-login", Engine.Instance.Model.ClientId);

            writer.WriteStartElement("remember-bank-card");
            // WriteValue writes a bool as lowercase true or false.
            writer.WriteValue(RememberBankCard);
            writer.WriteEndElement();

            writer.WriteStartElement("payment-id");
            writer.WriteValue(PaymentId);
            writer.WriteEndElement();

            writer.WriteEndElement();

            writer.Close();
            writer.Dispose();

            // The Replace turns every occurrence of utf-16 in the text into utf-8, not only one in
            // the declaration.
            return stringBuilder.ToString().Replace("utf-16", "utf-8");
        }
    }
}
