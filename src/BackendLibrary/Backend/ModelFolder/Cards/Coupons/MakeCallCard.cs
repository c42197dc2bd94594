/*
 * Coupon with a list of CardButton entries, each holding a text, an action text, a secure token
 * type and a full-browser flag. The list is stored as given.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder.Cards.Coupons
{
    [System.Serializable]
    [DataContract]
    public class MakeCallCard : Coupon
    {
        [DataMember]
        public readonly List<CardButton> Buttons;

        public MakeCallCard(int id, long version, string previewText, long priority, int sectionId, string imageUrl, List<CardButton> buttons)
            : base(id, version, previewText, null, null, priority, sectionId, imageUrl)
        {
            Buttons = buttons;
        }
    }
}
