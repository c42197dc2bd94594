/*
 * Payload types for the handler-specific part of a payment intent. The abstract base has no
 * members. Each subclass carries the data one handler type needs, and
 * PaymentIntentRequest.Generate casts Handler back to the subclass that matches HandlerType.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace BackendLibrary.Backend.PaymentProcessing.PaymentIntent
{
    public abstract class PaymentHandler
    {
    }

    [XmlRoot(ElementName = "vera-donation")]
    public class FundVeraHandler : PaymentHandler
    {
        public decimal PurchaseAmount { get; set; }
    }

    public class GiftCertificateHandler : PaymentHandler
    {
        public int CertificateId { get; set; }
        public string CertificateEmail { get; set; }
        public int CertificateImageId { get; set; }
    }

    public class PublicUtilitiesHandler : PaymentHandler
    {
        public string PersonalAccount { get; set; }
        public decimal PurchaseAmount { get; set; }
    }
}
