/*
 * Coupon carrying a link for a QR code. Short description and offer details are null because the
 * constructor passes null to Coupon.
 */
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder.Cards.Coupons
{
    [System.Serializable]
    [DataContract]
    public class InviteFriendCard : Coupon
    {
        [DataMember]
        public readonly string QrCodeLink;

        public InviteFriendCard(int id, long version, string previewText, long priority, int sectionId, string imageUrl, string qrCodeLink)
            : base(id, version, previewText, null, null, priority, sectionId, imageUrl)
        {
            QrCodeLink = qrCodeLink;
        }
    }
}
