/*
 * Parses the sms-verification reply into Accepted, read from the accepted attribute with
 * Convert.ToBoolean, and Message, the message element's CDATA or an empty string.
 * SmsVerificationTask reads only Accepted; its failure dialog uses fixed text.
 */
using System;
using BackendLibrary.Backend.Network.ResponseParser;
using BackendLibrary.Backend.Network.Responses;

namespace BackendLibrary.Backend.ExternalIntegration.SmsVerification
{
    public class SmsVerificationResponse : Response
    {
        #region Constructeur

        public SmsVerificationResponse(string responseString)
            : base(responseString)
        { }
 
        #endregion

        #region Overriden Methods

        public override void Parse()
        {
            Accepted = Convert.ToBoolean(RootElement.GetAttributeValueTag("accepted"));
            Message = RootElement.Contains("message") ? RootElement.GetCData("message") : "";
        }

        #endregion

        #region Properties

        public bool Accepted { get; set; }
        public string Message { get; set; }

        #endregion

    }
}
