/*
 * Maps the forget-bank-card reply onto a four-value status and an optional message for
 * ForgetBankCardTask.
 */
using System;
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.PaymentProcessing.ForgetBankCard
{
    public class ForgetBankCardResponse : Network.Responses.Response
    {
        /// <summary>
        /// InProgress is listed first, so it is the value-0 default that Status holds until Parse
        /// assigns it.
        /// </summary>
        public enum ForgetBankCardStatus
        {
            InProgress,
            Succeeded,
            NotAllowed,
            Error
        }

        public ForgetBankCardResponse(string response) : base(response)
        {}

        public ForgetBankCardStatus Status { get; set; }
        public string Message { get; set; }

        public override void Parse()
        {
            // Matching is exact and case-sensitive: "SUCCEEDED" sets Succeeded, while "succeeded"
            // or an unknown value matches no case and leaves Status unchanged.
            switch (RootElement.GetAttributeValue("status"))
            {
                case "SUCCEEDED":
                    Status = ForgetBankCardStatus.Succeeded;
                    break;
                case "IN_PROGRESS":
                    Status = ForgetBankCardStatus.InProgress;
                    break;
                case "NOT_ALLOWED":
                    Status = ForgetBankCardStatus.NotAllowed;
                    break;
                case "ERROR":
                    Status = ForgetBankCardStatus.Error;
                    break;
            }
            // A reply with no message element gives an empty string, which ForgetBankCardTask
            // shows as it is in its failure dialog.
            Message = RootElement.Contains("message") ? RootElement.GetCData("message") : "";
        }
    }

  
}
