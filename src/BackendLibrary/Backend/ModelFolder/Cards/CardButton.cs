using System;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder.Cards
{
    /// <summary>
    /// Button of a card: its text and the phone or url it calls or opens.
    /// </summary>
    [Serializable]
    [DataContract]
    public class CardButton
    {
        [DataMember] public readonly string Text;
        [DataMember] public readonly string ActionText;
        [DataMember] public readonly string SecureTokenType;
        /// <summary>
        /// The DataMember name defaults to the field name, so renaming this field changes the
        /// stored data contract.
        /// </summary>
        [DataMember] public readonly bool OpenInFullBrower;

        public CardButton(string text, string actionText, string secureTokenType, bool openInFullBrowser)
        {
            Text = text;
            ActionText = actionText;
            SecureTokenType = secureTokenType;
            OpenInFullBrower = openInFullBrowser;
        }
    }
}
