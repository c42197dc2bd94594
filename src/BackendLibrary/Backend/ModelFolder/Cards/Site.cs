using System;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder.Cards
{
    [Serializable]
    [DataContract]
    /// <summary>
    /// Information about site of a partner.
    /// It's immutable.
    /// </summary>
    public class Site
    {
        [DataMember] public readonly string Url;
        [DataMember] public readonly string TextToShow;
        public Site(string textToShow, string url)
        {
            TextToShow = textToShow;
            Url = url;
        }
    }
}
