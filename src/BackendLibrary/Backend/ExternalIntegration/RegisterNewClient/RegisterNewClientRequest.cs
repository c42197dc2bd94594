/*
 * Builds the register-new-client XML body: the public id attribute followed by phone, name and
 * surname child elements. Each value is written as CDATA, so its text is not escaped.
 */
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.Network.Requests;

namespace BackendLibrary.Backend.ExternalIntegration.RegisterNewClient
{
    public class RegisterNewClientRequest : Request
    {
        private readonly string _phone;
        private readonly string _name;
        private readonly string _surname;

        /// <summary>
        /// Values are stored as given; nothing is trimmed or validated before they are written.
        /// </summary>
        public RegisterNewClientRequest(string phone, string name, string surname)
            : base("register-new-client") 
        {
            _phone = phone;
            _name = name;
            _surname = surname;
        }


        public override void Generate()
        {
            StartRequest();

            // The attribute has to come before the first child element, because attributes can
            // only be added while the element opened by StartRequest is still the current one.
            Writer.WriteAttributeString("public-id", Engine.Instance.Model.PublicId.ToString());

            Writer.WriteStartElement("phone");
            Writer.WriteCData(_phone);
            Writer.WriteEndElement();

            Writer.WriteStartElement("name");
            Writer.WriteCData(_name);
            Writer.WriteEndElement();

            Writer.WriteStartElement("surname");
            Writer.WriteCData(_surname);
            Writer.WriteEndElement();
            
            EndRequest();
        }
    }
}
