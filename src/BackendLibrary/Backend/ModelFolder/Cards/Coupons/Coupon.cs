/*
 * Abstract base of the coupon cards. It adds to Card two read-only texts set at construction, plus
 * mutable display state that is serialized with the card.
 */
using System.Runtime.Serialization;
using BackendLibrary.Utils.i18n;

namespace BackendLibrary.Backend.ModelFolder.Cards.Coupons
{
    [System.Serializable]
    [DataContract]
    public abstract class Coupon : Card
    {
        [DataMember]
        public readonly string ShortDescription;

        [DataMember]
        public readonly string OfferDetails;

        [DataMember]
        public PeriodInterval ActualPeriod;

        [DataMember]
        public bool WasUsedInMessageWithCard;

        /// <summary>
        /// A mutable counter serialized with the card and paired with the timestamp of its last
        /// increment below.
        /// </summary>
        [DataMember]
        public int ShownOnMainScreenCounter;

        [DataMember]
        public long ShownOnMainScreenCounterLastIncrementTimestamp;

        protected Coupon(int id, long version, string previewText, string shortDescription, string offerDetails, long priority, int sectionId, string imageUrl)
            : base(id, version, previewText, sectionId, priority, imageUrl)
        {
            ShortDescription = shortDescription;
            OfferDetails = offerDetails;
        }
    }
}
