/*
 * Reads the server's reply to a get-payment-status request into typed properties. Parse maps the
 * root's status attribute onto the enum and reads the order id and the message when they are
 * present. It also copies currency, sector and signature from an optional payment-info element.
 */
using System;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.LogFolder;
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.PaymentProcessing.GetPaymentStatus
{
    public class GetPaymentStatusResponse : Response
    {
        /// <summary>
        /// InProgress is value 0, so it is what Status holds on a new object when no status string
        /// matched.
        /// </summary>
        public enum GetPaymentResponseStatus
        {
            InProgress,
            Succeeded,
            NotAllowed,
            Error
        }

        public GetPaymentResponseStatus Status { get; set; }
        public int OrderId { get; set; }
        public string Message { get; set; }
        public int CurrencyId { get; set; }
        public int SectorId { get; set; }
        public string Signature { get; set; }

        public GetPaymentStatusResponse(string responseString)
            : base(responseString)
        {
        }

        public override void Parse()
        {
            // Only these four exact uppercase strings are mapped; any other value, e.g.
            // "succeeded", leaves Status unchanged.
            switch (RootElement.GetAttributeValue("status"))
            {
                    case "SUCCEEDED":
                        Status = GetPaymentResponseStatus.Succeeded;
                        break;
                    case "IN_PROGRESS":
                        Status = GetPaymentResponseStatus.InProgress;
                        break;
                    case "NOT_ALLOWED":
                        Status = GetPaymentResponseStatus.NotAllowed;
                        break;
                    case "ERROR":
                        Status = GetPaymentResponseStatus.Error;
                        break;
            }

            // When order-id is absent, OrderId is 0; a value that is not a whole number makes
            // Convert.ToInt32 throw FormatException.
            OrderId = RootElement.Contains("order-id") ? Convert.ToInt32(RootElement.GetAttributeValue("order-id")) : 0;
            Message =  RootElement.Contains("message") ? RootElement.GetCData("message") : "";

            // Without payment-info, CurrencyId and SectorId stay 0 and Signature stays null.
            if (RootElement.Contains("payment-info"))
            {
                var paymentInfoElement = RootElement.Element("payment-info");

                CurrencyId = Convert.ToInt32(paymentInfoElement.Element("currency-id").Value);
                SectorId = Convert.ToInt32(paymentInfoElement.Element("sector-id").Value);
                Signature = paymentInfoElement.Element("signature").Value;
            }
        }
    }
}
