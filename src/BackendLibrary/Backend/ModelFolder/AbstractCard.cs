/*
 * Base model for cards shown on screens: it holds identity, version, priority, a section link and
 * two images built from one URL, and decides how a card is laid out. Equality and hashing use Id
 * plus Version, so two objects for the same card at different versions are unequal.
 * GetScreenCardType looks up the card's section in the engine's sorted sections under Model.Lock.
 * It then picks a layout from the card's type, the section type and the card's position. The two
 * static comparators sort in descending order and fit List.Sort.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.UserInterface;
using BackendLibrary.UtilsFolder;

namespace BackendLibrary.Backend.ModelFolder
{
    [Serializable]
    [DataContract]
    public abstract class AbstractCard : IMainScreenElement
    {
        [DataMember]
        public long Version;

        [DataMember]
        public int Id;

        [DataMember]
        public long Priority;

        [DataMember]
        public string PreviewText;

        [DataMember]
        public int SectionId;

        [DataMember]
        public LPImage PreviewImage;

        [DataMember]
        public LPImage BigImage;

        /// <summary>
        /// Not a data member, so it is left out of serialized state; MainScreenComparator sorts by
        /// it before falling back to Priority.
        /// </summary>
        [NonSerialized]
        public int MainScreenRank;

        protected AbstractCard(int id, long version, string previewText, int sectionId, long priority, string imageUrl)
        {
            Id = id;
            Version = version;
            Priority = priority;
            PreviewText = previewText;
            SectionId = sectionId;
            // Both images are built from the same imageUrl, one for previews and one for the card
            // view, and each factory is handed this card.
            PreviewImage = LPImage.CreatePreviewImage(this, imageUrl);
            BigImage = LPImage.CreateCardImage(this, imageUrl);
        }

        /// <summary>
        /// Type-specific comparison that dereferences other, so it must not be null; the object
        /// overload below checks null before calling it.
        /// </summary>
        protected bool Equals(AbstractCard other)
        {
            return Id == other.Id && Version == other.Version;
        }

        public override bool Equals(object otherCard)
        {
            if (otherCard == null)
            {
                return false;
            }
            if (ReferenceEquals(this, otherCard))
            {
                return true;
            }
            // Runtime types must match exactly, so cards of two different subclasses with the same
            // Id and Version are unequal.
            if (otherCard.GetType() != GetType())
            {
                return false;
            }
            return Equals((AbstractCard) otherCard);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Mixes Id and Version with a multiply-by-397 step; unchecked lets the product
                // wrap instead of throwing. Equal cards share Id and Version and therefore hash
                // codes.
                var hashCode = Id;
                // ReSharper disable once NonReadonlyFieldInGetHashCode
                hashCode = (hashCode*397) ^ Version.GetHashCode();
                return hashCode;
            }
        }

        #region android methods:

        public MainScreenElementType GetScreenCardType(ApplicationScreenType type)
        {
            if (this is MenuCard)
            {
                return MainScreenElementType.SimpleCardElement;
            }
            if (this is Billing.Bill)
            {
                return MainScreenElementType.TextCardElement;
            }
            Section section;
            // The section is looked up under Model.Lock; a card whose SectionId matches no sorted
            // section gets Default.
            lock (Model.Lock)
            {
                section = Engine.Instance.Model.SortedSections.FirstOrDefault(sortedSection => sortedSection.Id == SectionId);
            }
            if (section == null)
            {
                return MainScreenElementType.Default;
            }
            // A loyalty card or ShowMenuCard that is alone in its section gets the special layout,
            // whatever the section kind.
            if (section.Cards.Count == 1)
            {
                if (this is Cards.LoyaltyCards.LoyaltyCard || this is Cards.Coupons.ShowMenuCard)
                {
                    return MainScreenElementType.SpecialCardElement;
                }
            }
            if (section is ChildSection)
            {
                return MainScreenElementType.SimpleCardElement;
            }
            if (section is ParentSection)
            {
                // On the main screen the count is CardsCountToShow capped at the real card count;
                // elsewhere it is the card count. Example: CardsCountToShow 3 with 5 cards gives
                // 3, which is odd, so the card at index 0 is wide. CardsCountToShow 4 with 3 cards
                // is capped to 3, also odd. Off the main screen the wide branch never applies.
                int cardsCountToCheck = ((type == ApplicationScreenType.MainScreen) ? ((ParentSection)section).CardsCountToShow : section.Cards.Count);
                if (((ParentSection) section).CardsCountToShow > section.Cards.Count)
                {
                    cardsCountToCheck = section.Cards.Count;
                }
                if (cardsCountToCheck == 1 || cardsCountToCheck%2 == 1)
                {
                    if (type == ApplicationScreenType.MainScreen && section.Cards.IndexOf(this) == 0)
                    {
                        return MainScreenElementType.WideCardElement;
                    }
                }
            }
            return MainScreenElementType.SimpleCardElement;
        }

        #endregion

        #region Comparator methods

        /// <summary>
        /// Higher Priority sorts first: returns -1 when first has the larger Priority, 1 when it
        /// has the smaller, 0 when equal; priorities 5 and 2 sort as 5 then 2.
        /// </summary>
        public static int PriorityComparator(AbstractCard first, AbstractCard second)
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

        /// <summary>
        /// Higher MainScreenRank comes first; equal ranks fall back to PriorityComparator.
        /// </summary>
        public static int MainScreenComparator(AbstractCard first, AbstractCard second)
        {
            if (first.MainScreenRank != second.MainScreenRank)
            {
                if (first.MainScreenRank > second.MainScreenRank)
                {
                    return -1;
                }
                return 1;
            }
            return PriorityComparator(first, second);
        }

        #endregion
    }
}
