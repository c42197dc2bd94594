/*
 * Reads the server's reply to a payment-intent request. Parse takes the payment id from a root
 * attribute, maps the status attribute onto the enum and reads an optional message. It copies
 * currency, sector, signature and order id from an optional payment-info element, and the task
 * uses these to call the card gateway.
 */
using System;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.LogFolder;
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.PaymentProcessing.PaymentIntent
{
    public class PaymentIntentResponse : Response
    {
        /// <summary>
        /// InProgress is value 0, so Status keeps it when the status attribute matches none of the
        /// four strings.
        /// </summary>
        public enum PaymentIntentStatus
        {
            InProgress,
            Succeeded,
            NotAllowed,
            Error
        }

        public PaymentIntentStatus Status { get; set; }
        public int OrderId { get; set; }
        public int PaymentId { get; set; }
        public string Message { get; set; }
        public int CurrencyId { get; set; }
        public int SectorId { get; set; }
        public string Signature { get; set; }
        
        public PaymentIntentResponse(string responseString)
            : base(responseString)
        {
        }

        public override void Parse()
        {
            // This is read first, with no presence check; a non-numeric payment-id throws
            // FormatException before any other field is set.
            PaymentId = Convert.ToInt32(RootElement.Attribute("payment-id").Value);
            
            switch (RootElement.GetAttributeValue("status"))
            {
                    case "SUCCEEDED":
                        Status = PaymentIntentStatus.Succeeded;
                        break;
                    case "IN_PROGRESS":
                        Status = PaymentIntentStatus.InProgress;
                        break;
                    case "NOT_ALLOWED":
                        Status = PaymentIntentStatus.NotAllowed;
                        break;
                    case "ERROR":
                        Status = PaymentIntentStatus.Error;
                        break;
            }

            Message = RootElement.Contains("message") ? RootElement.GetCData("message") : "";
            
            // Unlike in the status response, OrderId comes only from payment-info, so it stays 0
            // when that element is missing.
            if (RootElement.Contains("payment-info"))
            {
                var paymentInfoElement = RootElement.Element("payment-info");

                CurrencyId = Convert.ToInt32(paymentInfoElement.Element("currency-id").Value);
                SectorId = Convert.ToInt32(paymentInfoElement.Element("sector-id").Value);
                Signature = paymentInfoElement.Element("signature").Value;
                OrderId = Convert.ToInt32(paymentInfoElement.Element("order-id").Value);
            }
        }
    }
}
