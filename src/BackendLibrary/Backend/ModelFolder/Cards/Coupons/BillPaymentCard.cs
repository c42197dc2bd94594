/*
 * Coupon with no fields of its own; the constructor passes null for both short description and
 * offer details.
 */
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder.Cards.Coupons
{
    [System.Serializable]
    [DataContract]
    public class BillPaymentCard : Coupon
    {
        public BillPaymentCard(int id, long version, string previewText, long priority, int sectionId, string imageUrl)
            : base(id, version, previewText, null, null, priority, sectionId, imageUrl)
        {
        }
    }
}
