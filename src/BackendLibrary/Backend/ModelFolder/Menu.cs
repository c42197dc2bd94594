/*
 * Holds the delivery menu: its categories, its items, the ids of hidden items, delivery settings
 * and the questions of the delivery and pick-up forms, while each item carries its own cart count.
 * Categories and items are added, removed and replaced by Id, and a removal deletes the old
 * instance's images from ImagesCache. SortCategories rebuilds each category's Cards from its
 * visible items and fills SortedCategories, all under Model.Lock. HideMenuItem calls
 * SortCategories, but the add, remove and update methods do not, so the sorted view changes only
 * when SortCategories runs. The form methods copy answers into unanswered questions that have the
 * same Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.CacheFolder;
using BackendLibrary.UserInterface;

namespace BackendLibrary.Backend.ModelFolder
{
    [Serializable]
    [DataContract]
    public class Menu : IMainScreenElement
    {
        public enum DeliveryType
        {
            DeliveryOk,
            PickUp
        }

        [DataMember] public long Version { get; set; }
        [DataMember] public string Header { get; set; }
        [DataMember] public string MenuScreenText { get; set; }
        [DataMember] public string DeliveryFormText { get; set; }
        [DataMember] public string PickUpFormText { get; set; }
        [DataMember] public List<Question> DeliveryQuestions { get; set; }
        [DataMember] public List<Question> PickUpFormQuestions { get; set; }
        [DataMember] public int MinimalDeliveryOrderAmount { get; set; }
        [DataMember] public string DeliveryWorkingHoursText { get; set; }
        [DataMember] public List<DeliveryDay> DeliveryWorkingHours { get; set; }
        [DataMember] public List<string> ZipCodes { get; set; }
        [DataMember] public int DeliveryPriceAmount { get; set; }
        [DataMember] public int DeliveryPriceFreeAfterAmount { get; set; }
        [DataMember] public string DeliveryEula { get; set; }
        [DataMember] public DeliveryType Type { get; set; }
        [DataMember] public List<MenuCategory> Categories { get; set; }
        [DataMember] public List<MenuCard> MenuItems { get; set; }
        /// <summary>
        /// Saved with the menu. HideMenuItem appends without checking, so an id may appear more
        /// than once, which the Contains test in SortCategories tolerates.
        /// </summary>
        [DataMember] private List<int> HiddenMenuItemIds { get; set; }

        /// <summary>
        /// Not part of the data contract, so after deserialization it stays unset until
        /// SortCategories runs again.
        /// </summary>
        [NonSerialized]
        public List<MenuCategory> SortedCategories;

        public Menu(long version, string header, string menuScreenText, string deliveryFormText, string pickUpFormText,
            List<Question> deliveryQuestions, List<Question> pickUpFormQuestions)
        {
            Version = version;
            Header = header;
            MenuScreenText = menuScreenText;
            DeliveryFormText = deliveryFormText;
            PickUpFormText = pickUpFormText;
            DeliveryQuestions = deliveryQuestions;
            PickUpFormQuestions = pickUpFormQuestions;
            Categories = new List<MenuCategory>();
            MenuItems = new List<MenuCard>();
            HiddenMenuItemIds = new List<int>();
            SortedCategories = new List<MenuCategory>();
        }

        /// <summary>
        /// Returns SectionHeaderElement for every screen type.
        /// </summary>
        public MainScreenElementType GetScreenCardType(ApplicationScreenType type)
        {
            return MainScreenElementType.SectionHeaderElement;
        }

        public void AddCategory(MenuCategory category)
        {
            Categories.Add(category);
        }

        public void RemoveCategory(MenuCategory category)
        {
            // First throws InvalidOperationException when no category has this Id. The stored
            // instance, not the argument, is removed, and its header image is deleted.
            MenuCategory oldCategory = Categories.First(c => c.Id == category.Id);
            ImagesCache.DeleteImage(oldCategory.HeaderImage);
            Categories.Remove(oldCategory);
        }

        public void UpdateCategory(MenuCategory category)
        {
            // Replacement by Id puts the new category last in Categories, and only SortCategories
            // restores priority order.
            RemoveCategory(category);
            AddCategory(category);
        }

        public void AddMenuItem(MenuCard menuItem)
        {
            MenuItems.Add(menuItem);
        }

        public void RemoveMenuItem(MenuCard menuItem)
        {
            // The lookup returns null for an unknown Id, and the next line then throws
            // NullReferenceException.
            MenuCard oldItem = FindMenuItemById(menuItem.Id);
            ImagesCache.DeleteImage(oldItem.PreviewImage);
            ImagesCache.DeleteImage(oldItem.BigImage);
            MenuItems.Remove(oldItem);
        }

        /// <summary>
        /// Replaces the item with the new version, keeping how many of it are in the cart.
        /// </summary>
        public void UpdateMenuItem(MenuCard menuItem)
        {
            // Must run before RemoveMenuItem, which drops the old item. For example, an item with
            // OrderCount 2 still has 2 in the cart after the update.
            menuItem.OrderCount = FindMenuItemById(menuItem.Id).OrderCount;
            RemoveMenuItem(menuItem);
            AddMenuItem(menuItem);
        }

        public MenuCard FindMenuItemById(int id)
        {
            return MenuItems.FirstOrDefault(menuItem => menuItem.Id == id);
        }

        public void HideMenuItem(int id)
        {
            // Re-sorting at once removes the item from its category's Cards.
            HiddenMenuItemIds.Add(id);
            SortCategories();
        }

        /// <summary>
        /// Puts the shown items into their categories and keeps the categories that have items, by priority.
        /// </summary>
        public void SortCategories()
        {
            lock (Model.Lock)
            {
                foreach (MenuCategory category in Categories)
                {
                    // Example: category Id 3 has items 10 and 11 with SectionId 3, and item 11 is
                    // hidden, so Cards becomes [item 10].
                    category.Cards = MenuItems.Where(menuItem => menuItem.SectionId == category.Id && !HiddenMenuItemIds.Contains(menuItem.Id))
                        .Cast<AbstractCard>().ToList();
                    category.Cards.Sort(AbstractCard.PriorityComparator);
                }
                // A category left with no visible cards stays in Categories but is left out of
                // SortedCategories.
                SortedCategories = Categories.Where(category => category.Cards.Count > 0).ToList();
                SortedCategories.Sort(AbstractSection.PriorityComparator);
            }
        }

        public void SetDeliveryCartEmpty()
        {
            foreach (MenuCard menuItem in MenuItems)
            {
                menuItem.OrderCount = 0;
            }
        }

        public int TotalPrice()
        {
            // Example: price 150 with OrderCount 2 plus price 90 with OrderCount 1 gives 390.
            // Enumerable.Sum throws OverflowException if the int total overflows.
            return MenuItems.Sum(menuItem => menuItem.Price * menuItem.OrderCount);
        }

        public void ApplyDeliveryQuestions(List<Question> questions)
        {
            // Answers in the current list are copied into the new list's unanswered questions
            // before the current list is replaced. A null current list copies nothing.
            FillAnswers(questions, DeliveryQuestions);
            DeliveryQuestions = questions;
        }

        public void ApplyPickUpQuestions(List<Question> questions)
        {
            FillAnswers(questions, PickUpFormQuestions);
            PickUpFormQuestions = questions;
        }

        /// <summary>
        /// Fills the unanswered delivery and pick-up questions with the answers to the same personal info questions.
        /// </summary>
        public void ApplyAnswersFromModelQuestions()
        {
            if (Engine.Instance.Model.PartnerInfo == null)
            {
                return;
            }
            // Only unanswered form questions are filled. The form lists must not be null here,
            // because FillAnswers iterates them.
            FillAnswers(DeliveryQuestions, Engine.Instance.Model.PartnerInfo.Questions);
            FillAnswers(PickUpFormQuestions, Engine.Instance.Model.PartnerInfo.Questions);
        }

        private static void FillAnswers(List<Question> questions, List<Question> answeredQuestions)
        {
            if (answeredQuestions == null)
            {
                return;
            }
            foreach (Question question in questions.Where(question => !question.HasAnswer()))
            {
                Question answeredQuestion = Question.GetQuestion(question.Id, answeredQuestions);
                if (answeredQuestion != null)
                {
                    // The EnteredAnswer object is shared, not copied, so a later change to its
                    // Value shows in both questions.
                    question.EnteredAnswer = answeredQuestion.EnteredAnswer;
                }
            }
        }
    }
}
