/*
 * A coupon card built with null description and offer details. ToString only adds the type name
 * line before the base text.
 */
using System;
using System.Runtime.Serialization;
using System.Text;

namespace BackendLibrary.Backend.ModelFolder.Cards.Coupons
{
    [System.Serializable]
    [DataContract]
    public class ShowMenuCard : Coupon
    {
        public ShowMenuCard(int id, long version, string previewText, int priority, int sectionId, string imageUrl)
            : base(id, version, previewText, null, null, priority, sectionId, imageUrl)
        {
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("ShowMenuCard");
            sb.Append(base.ToString());
            return sb.ToString();
        }
    }
}
