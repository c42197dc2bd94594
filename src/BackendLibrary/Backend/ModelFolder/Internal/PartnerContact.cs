using System;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder.Internal
{
    /// <summary>
    /// A contact of the partner on the info screen: its kind (e-mail, social network...), the text to show and the link to open.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PartnerContact
    {
        [DataMember] public readonly string Type;
        [DataMember] public readonly string TextToShow;
        [DataMember] public readonly string Url;

        public PartnerContact(string type, string textToShow, string url)
        {
            Type = type;
            TextToShow = textToShow;
            Url = url;
        }
    }
}
