/*
 * Coupon with buttons plus its own secure token type and full-browser flag, the same settings that
 * each CardButton carries.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.ModelFolder.Cards.Coupons
{
    [System.Serializable]
    [DataContract]
    public class OpenUrlCard : Coupon
    {
        [DataMember]
        public readonly List<CardButton> Buttons;

        [DataMember]
        public readonly string SecureTokenType;

        [DataMember]
        public readonly bool OpenInFullBrowser;

        public OpenUrlCard(int id, long version, string previewText, long priority, int sectionId, string imageUrl,
            List<CardButton> buttons, string secureTokenType, bool openInFullBrowser)
            : base(id, version, previewText, null, null, priority, sectionId, imageUrl)
        {
            Buttons = buttons;
            SecureTokenType = secureTokenType;
            OpenInFullBrowser = openInFullBrowser;
        }

        /// <summary>
        /// Reads the model's OpenUrlTriggerCardId on every call, so Engine.Instance and its Model
        /// must exist, and the result follows the current model value.
        /// </summary>
        public bool IsTriggerCard()
        {
            return Engine.Instance.Model.OpenUrlTriggerCardId == Id;
        }
    }
}
