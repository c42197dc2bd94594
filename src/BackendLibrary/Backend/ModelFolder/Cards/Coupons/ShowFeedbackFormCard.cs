/*
 * A coupon card with no description or offer details: the constructor passes null for both.
 * ToString only puts the type name line before the base text.
 */
using System;
using System.Runtime.Serialization;
using System.Text;

namespace BackendLibrary.Backend.ModelFolder.Cards.Coupons
{
    [System.Serializable]
    [DataContract]
    public class ShowFeedbackFormCard : Coupon
    {
        public ShowFeedbackFormCard(int id, long version, string previewText, int priority, int sectionId, string imageUrl)
            : base(id, version, previewText, null, null, priority, sectionId, imageUrl)
        {
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("ShowFeedbackFormCard");
            sb.Append(base.ToString());
            return sb.ToString();
        }
    }
}
