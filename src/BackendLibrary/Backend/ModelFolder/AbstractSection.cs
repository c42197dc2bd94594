/*
 * Base model for sections that group cards. Id, priority, header text and image, description and
 * version are data members, while the Cards list lives in memory only. A section counts as visible
 * once it holds a card. GetScreenCardType picks the header or element layout from the section
 * subclass and the screen being built.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using BackendLibrary.Backend.ModelFolder.Billing;
using BackendLibrary.UserInterface;
using BackendLibrary.UtilsFolder;

namespace BackendLibrary.Backend.ModelFolder
{
    [Serializable]
    [DataContract]
    public abstract class AbstractSection : IMainScreenElement
    {
        [DataMember]
        public readonly int Id;

        [DataMember]
        public readonly int Priority;

        [DataMember]
        public readonly string HeaderText;

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public readonly long Version;    

        [DataMember]
        public LPImage HeaderImage { get; set; }

        /// <summary>
        /// Not serialized and filled outside this class; AbstractCard.GetScreenCardType reads its
        /// count and the order of cards in it.
        /// </summary>
        [NonSerialized]
        public List<AbstractCard> Cards = new List<AbstractCard>();

        protected AbstractSection(int id, int priority, string text, string description, long version, LPImage headerImage)
        {
            Id = id;
            Priority = priority;
            HeaderText = text;
            Description = description;
            Version = version;
            HeaderImage = headerImage;
        }

        /// <summary>
        /// An empty section is treated as hidden.
        /// </summary>
        public bool IsVisible()
        {
            return Cards.Count > 0;
        }

        #region Comparator methods

        /// <summary>
        /// Higher Priority first, the same rule as the card comparator; equal priorities return 0.
        /// </summary>
        public static int PriorityComparator(AbstractSection first, AbstractSection second)
        {
            if (first.Priority != second.Priority)
            {
                if (first.Priority > second.Priority)
                {
                    return -1;
                }
                return 1;
            }
            return 0;
        }

        #endregion

        #region android methods:

        /// <summary>
        /// Each subclass maps to a layout. Parent sections and bill categories always use a header.
        /// Child sections use their own element only on the main screen. Menu categories become
        /// simple cards only on the delivery menu screen. Any other type gets Default.
        /// </summary>
        public MainScreenElementType GetScreenCardType(ApplicationScreenType type)
        {
            if (this is ParentSection)
            {
                return MainScreenElementType.SectionHeaderElement;               
            }
            if (this is ChildSection)
            {
                if (type == ApplicationScreenType.MainScreen)
                {
                    return MainScreenElementType.ChildSectionElement;
                }
                return MainScreenElementType.SectionHeaderElement;
            }
            if (this is MenuCategory)
            {
                if (type == ApplicationScreenType.DeliveryMainMenuScreen)
                {
                    return MainScreenElementType.SimpleCardElement;
                }
                return MainScreenElementType.SectionHeaderElement;
            }
            if (this is BillCategory)
            {
                return MainScreenElementType.SectionHeaderElement;
            }
            return MainScreenElementType.Default;
        }

        #endregion
    }
}
