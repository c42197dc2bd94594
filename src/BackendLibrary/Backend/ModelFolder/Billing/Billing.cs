using System.Collections.Generic;

namespace BackendLibrary.Backend.ModelFolder.Billing
{
    public class Billing
    {
        public List<BillCategory> BillCategories { get; set; }
        public List<Bill> Bills { get; set; }
        public string PaymentButtonName { get; set; }
        public string Header { get; set; }

        /// <summary>
        /// Sorts all billCategories, billCategories are stored in a model as a section, this method set all
        /// bills to their categories sorts all categories and bills and returns sorted bill categories
        /// </summary>
        public List<BillCategory> GetSortedBills()
        {
            // Each category's Cards list is replaced, so cards added to it earlier are lost. A
            // bill whose SectionId matches no category appears in no result. With duplicate
            // category ids, the same bill goes into each of them. Null BillCategories or Bills
            // throws. Cost grows with categories times bills.
            List<BillCategory> sortedSections = new List<BillCategory>();

            foreach (BillCategory category in BillCategories)
            {
                category.Cards = new List<AbstractCard>();
            
                foreach (Bill card in Bills)
                {
                    if (card.SectionId == category.Id)
                    {
                        category.Cards.Add(card);
                    }
                }
                category.Cards.Sort(AbstractCard.PriorityComparator);
                sortedSections.Add(category);
            }
        
            // Categories are sorted only after each one's bills are sorted, so both levels come
            // back ordered.
            sortedSections.Sort(AbstractSection.PriorityComparator);
        
            return sortedSections;
        }
    }
}
