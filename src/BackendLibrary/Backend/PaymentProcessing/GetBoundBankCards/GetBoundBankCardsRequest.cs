/*
 * Serializes the get-bound-bank-cards request: a single empty root element carrying the client's
 * public id and login, written with XmlWriter into a StringBuilder. As in ForgetBankCardRequest,
 * the writer is closed before the text is read, and any "utf-16" in the result becomes "utf-8".
 */
using System;
using System.Text;
using BackendLibrary.Backend.EngineFolder;
using System.Xml;

namespace BackendLibrary.Backend.PaymentProcessing.GetBoundBankCards
{
    public class GetBoundBankCardsRequest
    {
        public string Generate()
        {
            var stringBuilder = new StringBuilder();
            var writer = XmlWriter.Create(stringBuilder);

            writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");
            writer.WriteStartElement("get-bound-bank-cards");
            writer.WriteAttributeString("public-client-id", Engine.Instance.Model.PublicId.ToString());
            writer.WriteAttributeString("client-login", Engine.Instance.Model.ClientId);
            writer.WriteEndElement();

            writer.Close();
            writer.Dispose();

            return stringBuilder.ToString().Replace("utf-16", "utf-8");
        }
    }
}
