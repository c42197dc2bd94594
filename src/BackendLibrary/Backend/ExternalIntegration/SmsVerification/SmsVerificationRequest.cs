/*
 * Builds the sms-verification XML body: the public id, the phone as CDATA, and an sms-code
 * element.
 */
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.Network.Requests;

namespace BackendLibrary.Backend.ExternalIntegration.SmsVerification
{
    internal class SmsVerificationRequest : Request
    {
        private readonly string _phone;
        private readonly string _smsCode;

        public SmsVerificationRequest(string phone, string smsCode)
            : base("sms-verification") 
        {
            _phone = phone;
            _smsCode = smsCode;
        }


        public override void Generate()
        {
            StartRequest();

            Writer.WriteAttributeString("public-id", Engine.Instance.Model.PublicId.ToString());

            Writer.WriteStartElement("phone");
            Writer.WriteCData(_phone);
            Writer.WriteEndElement();
            Writer.WriteStartElement("sms-code");
            // The code goes into a value attribute rather than CDATA, so the writer escapes any
            // markup characters in it, and the sms-code element stays empty.
            Writer.WriteAttributeString("value", _smsCode);
            Writer.WriteEndElement();
            
            EndRequest();
        }
    }
}
