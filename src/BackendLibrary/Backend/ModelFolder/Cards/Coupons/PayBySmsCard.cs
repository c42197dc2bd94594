/*
 * Coupon holding an SMS text and a phone number, both stored as given. Short description and offer
 * details are null.
 */
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder.Cards.Coupons
{
    [System.Serializable]
    [DataContract]
    public class PayBySmsCard : Coupon
    {
        [DataMember]
        public readonly string SmsText;

        [DataMember]
        public readonly string PhoneNumber;

        public PayBySmsCard(int id, long version, string previewText, long priority, int sectionId, string imageUrl, string smsText, string phoneNumber)
            : base(id, version, previewText, null, null, priority, sectionId, imageUrl)
        {
            SmsText = smsText;
            PhoneNumber = phoneNumber;
        }
    }
}
