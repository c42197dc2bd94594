/*
 * Builds the XML body of a payment-intent request: the client identity, an optional saved-card id,
 * the handler type, the amount and, for two handler types, a nested element with handler data.
 * Generate writes the elements by hand, so the serializer attributes on the class do not decide
 * its output. HandlerType and Handler must be set together, because Generate casts Handler to the
 * subclass that HandlerType implies.
 */
using System.Globalization;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.LogFolder;
using System.Text;
using Renci.SshNet.Common;

namespace BackendLibrary.Backend.PaymentProcessing.PaymentIntent
{
    [KnownType(typeof(BigInteger))]
    [XmlRoot(ElementName = "payment-intent")]
    public class PaymentIntentRequest
    {

        #region Attributes & Elements

        [XmlAttribute(AttributeName = "public-client-id")]
        public int PublicClientId { get; set; }

        [XmlAttribute(AttributeName = "client-login")]
        public string ClientLogin { get; set; }

        /// <summary>
        /// Zero means no saved card, and Generate then leaves bank-card-id out.
        /// </summary>
        [XmlElement(ElementName = "bank-card-id")]
        public int BankCardId { get; set; }

        /// <summary>
        /// One of BUY_CERTIFICATE, PUBLIC_UTILITIES, VERA_REGISTER or DONATION; Generate logs any
        /// other value and writes no handler block.
        /// </summary>
        public string HandlerType { get; set; }

        [XmlElement(ElementName = "purchase-amount")]
        public decimal PurchaseAmount { get; set; }

        [XmlAnyElement]
        public PaymentHandler Handler { get; set; }

        #endregion


        public string Generate()
        {
            var stringBuilder = new StringBuilder();
            var writer = XmlWriter.Create(stringBuilder);

            writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");

            writer.WriteStartElement("payment-intent");

            // As in the status request, identity comes from Engine.Instance.Model, not from
            // PublicClientId and ClientLogin.
            writer.WriteAttributeString("public-client-id", Engine.Instance.Model.PublicId.ToString());
            writer.WriteAttributeString("client-login", Engine.Instance.Model.ClientId);

            if (BankCardId != 0)
            {
                writer.WriteStartElement("bank-card-id");
                writer.WriteValue(BankCardId);
                writer.WriteEndElement();
            }

            writer.WriteStartElement("handler-type");
            writer.WriteValue(HandlerType);
            writer.WriteEndElement();

            writer.WriteStartElement("purchase-amount");
            // "F" with en-US uses a dot and two decimals whatever the device culture, e.g. 1234.5
            // becomes "1234.50".
            writer.WriteValue(PurchaseAmount.ToString("F", new CultureInfo("en-US")));
            writer.WriteEndElement();

            switch (HandlerType)
            {
                // Handler must be a GiftCertificateHandler here; otherwise the as casts below give
                // null.
                case "BUY_CERTIFICATE":
                    writer.WriteStartElement("certificate");

                    writer.WriteStartElement("certificate-id");
                    writer.WriteValue((Handler as GiftCertificateHandler).CertificateId);
                    writer.WriteEndElement();

                    writer.WriteStartElement("certificate-image-id");
                    writer.WriteValue((Handler as GiftCertificateHandler).CertificateImageId);
                    writer.WriteEndElement();

                    writer.WriteStartElement("delivery-email");
                    writer.WriteValue((Handler as GiftCertificateHandler).CertificateEmail);
                    writer.WriteEndElement();

                    writer.WriteEndElement();
                    break;
                // Handler must be a PublicUtilitiesHandler here. This block repeats the amount
                // under its own purchase-amount, formatted the same way as the top-level one.
                case "PUBLIC_UTILITIES":
                    writer.WriteStartElement("public-utilities");

                    writer.WriteStartElement("personal-account");
                    writer.WriteValue((Handler as PublicUtilitiesHandler).PersonalAccount);
                    writer.WriteEndElement();

                    writer.WriteStartElement("purchase-amount");
                    writer.WriteValue((Handler as PublicUtilitiesHandler).PurchaseAmount.ToString("F", new CultureInfo("en-US")));
                    writer.WriteEndElement();

                    writer.WriteEndElement();
                    break;
                // These two types need no handler data, so nothing is added beyond the common
                // elements.
                case "VERA_REGISTER":
                    break;
                case "DONATION":
                    break;
                default:
                    // Logging is the only effect: the document is still closed and returned, just
                    // without handler data.
                    LpLogger.LOG_E($"Invalid handler type: {HandlerType}");
                    break;
            }

            writer.WriteEndElement();

            writer.Close();
            writer.Dispose();

            return stringBuilder.ToString().Replace("utf-16", "utf-8");
        }
    }
}
