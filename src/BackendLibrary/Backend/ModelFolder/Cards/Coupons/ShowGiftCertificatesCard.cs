/*
 * A coupon card built with null description and offer details and a long priority. ToString puts
 * the type name line before the base description.
 */
using System;
using System.Runtime.Serialization;
using System.Text;

namespace BackendLibrary.Backend.ModelFolder.Cards.Coupons
{
    [System.Serializable]
    [DataContract]
    public class ShowGiftCertificatesCard : Coupon
    {
        public ShowGiftCertificatesCard(int id, long version, string previewText, long priority, int sectionId, string imageUrl)
            : base(id, version, previewText, null, null, priority, sectionId, imageUrl)
        {
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("ShowGiftCertificatesCard");
            sb.Append(base.ToString());
            return sb.ToString();
        }
    }
}
