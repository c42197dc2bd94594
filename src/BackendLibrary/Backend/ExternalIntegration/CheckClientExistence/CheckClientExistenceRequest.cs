/*
 * Builds the XML body of the check-client-existence call: the client's public id as an attribute
 * and the phone number as CDATA. CheckClientExistenceTask posts this body through
 * EIServerRequester.
 */
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.Network.Requests;

namespace BackendLibrary.Backend.ExternalIntegration.CheckClientExistence
{
    public class CheckClientExistenceRequest : Request
    {
        private readonly string _phone;

        public CheckClientExistenceRequest(string phone) : base("check-client-existence")
        {
            _phone = phone;
        }
        
        public override void Generate()
        {
            StartRequest();

            Writer.WriteAttributeString("public-id", Engine.Instance.Model.PublicId.ToString());

            Writer.WriteStartElement("phone");
            // CDATA keeps characters such as < or & in the phone text from being escaped.
            Writer.WriteCData(_phone);
            Writer.WriteEndElement();
            
            EndRequest();
        }
    }
}
