/*
 * Adds nothing to SocialFollowingCard: the constructor passes every argument straight to the base,
 * so only the runtime type sets it apart.
 */
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder.Cards.Coupons
{
    [System.Serializable]
    [DataContract]
    public class AddReviewTripadvisorCard : SocialFollowingCard
    {
        public AddReviewTripadvisorCard(int id, long version, string previewText, int priority,
            string successMessage, string link, int sectionId, string imageUrl)
            : base(id, version, previewText, priority, successMessage, link, sectionId, imageUrl)
        {
        }
    }
}
