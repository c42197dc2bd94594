/*
 * Parses the sms-code-request reply. Result comes from the result attribute through
 * Convert.ToBoolean, and Message takes the message element's CDATA, or an empty string when that
 * element is absent.
 */
using System;
using BackendLibrary.Backend.Network.ResponseParser;
using BackendLibrary.Backend.Network.Responses;

namespace BackendLibrary.Backend.ExternalIntegration.SmsCodeRequest
{
    public class SmsCodeRequestResponse : Response
    {
        #region Constructeur

        public SmsCodeRequestResponse(string responseString): base(responseString)
        { }
 
        #endregion

        #region Overriden Methods

        public override void Parse()
        {
            // Unlike the other replies here, the flag attribute is named result, not accepted or
            // found.
            Result = Convert.ToBoolean(RootElement.GetAttributeValueTag("result"));
            Message = RootElement.Contains("message") ? RootElement.GetCData("message") : "";
        }

        #endregion

        #region Properties

        public bool Result { get; set; }
        public string Message { get; set; }

        #endregion

    }
}
