/*
 * Social following card that also stores a group id. All other arguments, including an int
 * priority, go unchanged to SocialFollowingCard.
 */
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder.Cards.Coupons
{
    [System.Serializable]
    [DataContract]
    public class FollowGroupFacebookCard : SocialFollowingCard
    {
        [DataMember]
        public readonly string GroupId;

        public FollowGroupFacebookCard(int id, long version, string previewText, int priority,
            string successMessage, string link, int sectionId, string imageUrl, string groupId)
            : base(id, version, previewText, priority, successMessage, link, sectionId, imageUrl)
        {
            GroupId = groupId;
        }
    }
}
