/*
 * Builds one Billing model from the response. The header and button texts come from the root, then
 * the categories and the bills are read as child lists. Each bill is built by the Bill helper,
 * which reads its identity values through the constructor and everything else, including a nested
 * detalization list of parts, through an object initializer. Text fields use GetCData, so they
 * stay null when their element is absent.
 */
using System.Xml.Linq;
using BackendLibrary.Backend.ModelFolder.Billing;
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.Network.Responses
{
    /// <summary>
    /// &lt;response type="get-bills"&gt;&lt;header/&gt;&lt;payment-button-name/&gt;&lt;bill-categories&gt;&lt;bill-category …/&gt;…&lt;bills&gt;&lt;bill …/&gt;…
    /// </summary>
    public class GetBillsResponse : Response
    {
        public Billing Billing { get; private set; }

        public GetBillsResponse(string responseString)
            : base(responseString)
        {
        }

        public override void Parse()
        {
            Billing = new Billing
            {
                Header = RootElement.GetCData("header"),
                PaymentButtonName = RootElement.GetCData("payment-button-name"),
                BillCategories = RootElement.Items("bill-categories",
                    category => new BillCategory(category.Int("id"), category.Int("priority"), category.GetCData("text"))),
                Bills = RootElement.Items("bills", Bill)
            };
        }

        /// <summary>
        /// Builds one bill. The id, the bill-number attribute, the displayed number, the name, the
        /// category id and the priority go to the constructor. The amounts and texts are set
        /// afterwards, with balances split into previous and current periods.
        /// </summary>
        private static Bill Bill(XElement e)
        {
            return new Bill(e.Int("id"), e.GetAttributeValue("bill-number"), e.GetCData("bill-number-to-show"), e.GetCData("name"),
                e.Int("category-id"), e.Long("priority"))
            {
                Detalization = e.Items("detalization", part => new BillPart(part.GetCData("name"), part.Int("priority"), part.Double("value"))),
                BalancePreviousPeriodText = e.GetCData("balance-previous-period-text"),
                BalancePreviousPeriodValue = e.Double("balance-previous-period-value"),
                BalanceCurrentPeriodText = e.GetCData("balance-current-period-text"),
                BalanceCurrentPeriodValue = e.Double("balance-current-period-value"),
                TotalVisiblePrice = e.GetCData("total-visible-price"),
                TotalPaymentPrice = e.Double("total-payment-price"),
                Editable = e.Bool("editable"),
                CurrentBillValue = e.Double("current-bill-value"),
                CurrentBillText = e.GetCData("current-bill-text")
            };
        }
    }
}
