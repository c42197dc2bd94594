/*
 * A Section with a card count set by the server, ServerCardsCountToShow, plus CardsCountToShow and
 * ChildSections, which are kept in memory only.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using BackendLibrary.UtilsFolder;

namespace BackendLibrary.Backend.ModelFolder
{
    [Serializable]
    [DataContract]
    public class ParentSection : Section
    {
        [DataMember]
        public readonly int ServerCardsCountToShow;

        /// <summary>
        /// Neither field is in the data contract. A deserialized instance gets CardsCountToShow 0
        /// and ChildSections null, because field initializers do not run then.
        /// </summary>
        [NonSerialized]
        public int CardsCountToShow;

        [NonSerialized]
        public List<ChildSection> ChildSections = new List<ChildSection>();

        public ParentSection(int id, int priority, string text, string description, long version, LPImage headerImage, int serverCardsCountToShow)
            : base(id, priority, text, description, version, headerImage)
        {
            ServerCardsCountToShow = serverCardsCountToShow;
        }
    }
}
