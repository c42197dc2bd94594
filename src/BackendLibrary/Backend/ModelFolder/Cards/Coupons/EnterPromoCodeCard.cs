/*
 * Coupon that holds the text used to ask for a promo code. It passes null to Coupon for short
 * description and offer details.
 */
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder.Cards.Coupons
{
    [System.Serializable]
    [DataContract]
    public class EnterPromoCodeCard : Coupon
    {
        [DataMember]
        public readonly string TextToAskPromoCode;

        public EnterPromoCodeCard(int id, long version, string previewText, long priority, int sectionId, string imageUrl, string textToAskPromoCode)
            : base(id, version, previewText, null, null, priority, sectionId, imageUrl)
        {
            TextToAskPromoCode = textToAskPromoCode;
        }
    }
}
