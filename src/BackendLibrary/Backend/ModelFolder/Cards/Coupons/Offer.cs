/*
 * The only coupon subtype here that keeps a short description and offer details. It adds an
 * expiration time plus call and open-url buttons.
 */
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder.Cards.Coupons
{
    [System.Serializable]
    [DataContract]
    public class Offer : Coupon
    {
        /// <summary>
        /// EngineUtils.IsExpired compares this with server time in milliseconds; 0 means the offer
        /// is never removed as expired.
        /// </summary>
        [DataMember]
        public readonly long ExpirationTimestamp;

        [DataMember]
        public readonly CardButton CallButtonOffer;

        [DataMember]
        public readonly CardButton OpenUrlButtonOffer;

        public Offer(int id, long version, string previewText, string shortDescription, string offerDetails, long priority, int sectionId,
            string imageUrl, long expirationTimestamp, CardButton callButtonOffer, CardButton openUrlButtonOffer)
            : base(id, version, previewText, shortDescription, offerDetails, priority, sectionId, imageUrl)
        {
            ExpirationTimestamp = expirationTimestamp;
            CallButtonOffer = callButtonOffer;
            OpenUrlButtonOffer = openUrlButtonOffer;
        }
    }
}
