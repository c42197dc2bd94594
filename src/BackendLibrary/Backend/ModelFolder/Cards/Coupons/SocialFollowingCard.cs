/*
 * An abstract coupon holding a success message and a link. Both are readonly, set once in the
 * constructor, and serialized, and the description and offer details are passed as null.
 */
using System;
using System.Runtime.Serialization;
using System.Text;

namespace BackendLibrary.Backend.ModelFolder.Cards.Coupons
{
    [System.Serializable]
    [DataContract]
    public abstract class SocialFollowingCard : Coupon
    {
        [DataMember]
        public readonly string SuccessMessage;

        [DataMember]
        public readonly string Link;

        public SocialFollowingCard(int id, long version, string previewText, int priority,
            string successMessage, string link, int sectionId, string imageUrl)
            : base(id, version, previewText, null, null, priority, sectionId, imageUrl)
        {
            SuccessMessage = successMessage;
            Link = link;
        }

        /// <summary>
        /// Unlike the other cards, this ToString writes no type name line before the base text. It
        /// appends only the message and the link.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(base.ToString());
            sb.AppendLine(" - successMessage: " + SuccessMessage);
            sb.AppendLine(" - link: " + Link);
            return sb.ToString();
        }
    }
}
