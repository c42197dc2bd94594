/*
 * Shared state for one payment, held by the engine. The payment-intent task reads the type and
 * amount when it is constructed and reads certificate or bill data when it builds its request. It
 * writes the payment and order ids from the server's reply back into this model.
 */
using System;
using System.Collections.Generic;
using BackendLibrary.Backend.ModelFolder.Billing;
using BackendLibrary.Backend.PaymentProcessing.Internal;
using BackendLibrary.Backend.PaymentProcessing.PaymentIntent;

namespace BackendLibrary.Backend.PaymentProcessing
{
    public class PaymentProcessingModel
    {
        public List<BankCard> BankCards { get; set; }

        public PaymentIntentTask.PaymentProcessType Type { get; set; }
        public int CertificateId { get; set; }
        public int CertificateImageId { get; set; }
        public decimal Amount { get; set; }
        public int OrderId { get; set; }
        public string Email { get; set; }
        public int PaymentId { get; set; }
        public Bill Bill { get; set; }

        /// <summary>
        /// Only Type is set here; Amount must be assigned before the task is constructed, and the
        /// handler data before the task runs.
        /// </summary>
        public PaymentProcessingModel(PaymentIntentTask.PaymentProcessType type)
        {
            Type = type;
        }
    }
}
