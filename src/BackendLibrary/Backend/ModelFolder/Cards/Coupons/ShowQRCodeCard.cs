/*
 * A plain card, not a coupon, that carries a text and a QR code string. Both are serialized and
 * both are printed by ToString.
 */
using System.Runtime.Serialization;
using System.Text;
using BackendLibrary.Backend.ModelFolder.Cards;

namespace BackendLibrary.Backend.ModelFolder.Cards.Coupons
{
    [System.Serializable]
    [DataContract]
    public class ShowQRCodeCard : Card
    {
        [DataMember]
        public string Text { get; set; }

        [DataMember]
        public string QRCodeString { get; set; }

        /// <summary>
        /// Card's constructor takes sectionId before priority, the reverse of the order in the
        /// Coupon constructors used by the other cards here.
        /// </summary>
        public ShowQRCodeCard(int id, long version, string previewText, int sectionId, int priority, string text, string qrCodeString, string imageUrl)
            : base(id, version, previewText, sectionId, priority, imageUrl)
        {
            Text = text;
            QRCodeString = qrCodeString;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("ShowQRCodeCard");
            sb.Append(base.ToString());
            sb.AppendLine(" - text: " + Text);
            sb.AppendLine(" - qrCodeString: " + QRCodeString);
            return sb.ToString();
        }
    }
}
