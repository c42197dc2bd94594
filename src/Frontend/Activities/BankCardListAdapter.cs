using BackendLibrary;

namespace Frontend.Activities
{
    public partial class BankCardListActivity
    {
        private partial class BankCardListAdapter
        {
            /// <summary>
            /// Two cards a row, each in a bank card's proportions (85.6 x 54 mm).
            /// </summary>
            public BankCardListAdapter(object elementsPackId) : base(elementsPackId)
            {
                _cardWidth = LpBackend.Instance.PlatformConfiguration.GetScreenWidthPx() / 2;
                // Integer arithmetic. Multiplying before dividing keeps the precision: a 1080 px
                // screen gives 540 px wide and 540 * 54 / 86 = 339 px high.
                _cardHeight = _cardWidth * 54 / 86;
            }
        }
    }
}
