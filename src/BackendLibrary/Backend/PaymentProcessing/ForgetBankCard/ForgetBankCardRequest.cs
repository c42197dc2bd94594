/*
 * Serializes a forget-bank-card request for the payment processing server by hand with XmlWriter.
 * The root carries the client's public id and login, and one bank-card child carries the card id.
 * The text is collected in a StringBuilder and returned as a string for ForgetBankCardTask to
 * post.
 */
using System;
using System.Text;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.PaymentProcessing.Internal;
using System.Xml;

namespace BackendLibrary.Backend.PaymentProcessing.ForgetBankCard
{
    public class ForgetBankCardRequest
    {
        public string Generate(BankCard card)
        {
            var stringBuilder = new StringBuilder();
            var writer = XmlWriter.Create(stringBuilder);

            writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");
            writer.WriteStartElement("forget-bank-card");
            writer.WriteAttributeString("public-client-id", Engine.Instance.Model.PublicId.ToString());
            writer.WriteAttributeString("client-login", Engine.Instance.Model.ClientId);

            // The first WriteEndElement below closes bank-card and the second closes the
            // forget-bank-card root.
            writer.WriteStartElement("bank-card");
            writer.WriteAttributeString("bank-card-id", card.BankCardId.ToString());
            writer.WriteEndElement();

            writer.WriteEndElement();
            
            // Closing flushes the writer into the StringBuilder; reading the builder before this
            // could return incomplete XML.
            writer.Close();
            writer.Dispose();

            // Replace rewrites every occurrence of "utf-16" in the whole string to "utf-8".
            return stringBuilder.ToString().Replace("utf-16", "utf-8");
        }
    }
}
