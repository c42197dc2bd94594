/*
 * Holds one bill as a card: its line items, the previous and current period balances, the totals
 * and their display texts. Four getters turn the numeric amounts into text in the same way. Each
 * groups digits with spaces and keeps two decimals. Each then passes the string to
 * LpBackend.Instance.CurrencyFormat. BillPart formats its value with the same steps.
 */
using System.Collections.Generic;
using System.Globalization;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;

namespace BackendLibrary.Backend.ModelFolder.Billing
{
    public class Bill : AbstractCard
    {
        public List<BillPart> Detalization { get; set; }
        public readonly string BillNumberToShow;
        public string BalancePreviousPeriodText { get; set; }
        public double BalancePreviousPeriodValue { get; set; }
        public string BalanceCurrentPeriodText { get; set; }
        public double BalanceCurrentPeriodValue { get; set; }
        public string TotalVisiblePrice { get; set; }
        public double TotalPaymentPrice { get; set; }
        public readonly string BillNumber;
        public bool Editable { get; set; }
        public readonly string Name;
        public double CurrentBillValue { get; set; }
        public string CurrentBillText { get; set; }

        /// <summary>
        /// Only the identifying fields are set here. The base card gets version 0, an empty string
        /// and null, and categoryId and priority pass through. Every amount, text and the
        /// Detalization list keep their defaults until they are assigned.
        /// </summary>
        public Bill(int id, string billNumber, string billNumberToShow, string name, int categoryId,
            long priority) : base(id, 0, "", categoryId, priority, null)
        {
            BillNumber = billNumber;
            BillNumberToShow = billNumberToShow;
            Name = name;
        }

        public string GetFormattedTotalPaymentPrice()
        {
            // The invariant NumberFormat is read-only, so it is cloned first. Setting
            // NumberGroupSeparator on the shared instance would throw.
            NumberFormatInfo numberFormat = (NumberFormatInfo) CultureInfo.InvariantCulture.NumberFormat.Clone();
            numberFormat.NumberGroupSeparator = " ";
            // Example: 1234567.5 becomes "1 234 567.50" before CurrencyFormat. Because the pattern
            // starts with #, a value below 1 prints with no leading digit, so 0.5 gives ".50".
            return LpBackend.Instance.CurrencyFormat(TotalPaymentPrice.ToString("#,#.00", numberFormat));
        }

        public string GetFormattedBalancePreviousPeriodValue()
        {
            NumberFormatInfo numberFormat = (NumberFormatInfo) CultureInfo.InvariantCulture.NumberFormat.Clone();
            numberFormat.NumberGroupSeparator = " ";
            return LpBackend.Instance.CurrencyFormat(BalancePreviousPeriodValue.ToString("#,#.00", numberFormat));
        }

        public string GetFormattedBalanceCurrentPeriodValue()
        {
            NumberFormatInfo numberFormat = (NumberFormatInfo) CultureInfo.InvariantCulture.NumberFormat.Clone();
            numberFormat.NumberGroupSeparator = " ";
            return LpBackend.Instance.CurrencyFormat(BalanceCurrentPeriodValue.ToString("#,#.00", numberFormat));
        }

        public string GetFormattedCurrentBillValue()
        {
            NumberFormatInfo numberFormat = (NumberFormatInfo) CultureInfo.InvariantCulture.NumberFormat.Clone();
            numberFormat.NumberGroupSeparator = " ";
            return LpBackend.Instance.CurrencyFormat(CurrentBillValue.ToString("#,#.00", numberFormat));
        }
    }
}
