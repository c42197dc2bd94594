/*
 * Builds the sms-code-request XML body, carrying the public id attribute and the phone as CDATA.
 * The class is internal and is used by SmsCodeRequestTask.
 */
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.Network.Requests;

namespace BackendLibrary.Backend.ExternalIntegration.SmsCodeRequest
{
    internal class SmsCodeRequestRequest : Request
    {
        private readonly string _phone;

        /// <summary>
        /// The base name matches the type string SmsCodeRequestTask passes to EIServerRequester.
        /// </summary>
        public SmsCodeRequestRequest(string phone)
            : base("sms-code-request") 
        {
            _phone = phone;
        }


        public override void Generate()
        {
            StartRequest();

            Writer.WriteAttributeString("public-id", Engine.Instance.Model.PublicId.ToString());

            Writer.WriteStartElement("phone");
            Writer.WriteCData(_phone);
            Writer.WriteEndElement();
            
            EndRequest();
        }
    }
}
