/*
 * One line of a bill, with a name, a value and a priority. Its value is formatted the same way as
 * Bill's amounts.
 */
using System.Globalization;

namespace BackendLibrary.Backend.ModelFolder.Billing
{
    public class BillPart
    {
        public string BillPartName { get; set; }
        public int Priority { get; set; }
        public double Value { get; set; }

        public BillPart(string billPartName, int priority, double value)
        {
            BillPartName = billPartName;
            Priority = priority;
            Value = value;
        }

        public string GetFormattedBillPartValue()
        {
            NumberFormatInfo numberFormat = (NumberFormatInfo) CultureInfo.InvariantCulture.NumberFormat.Clone();
            numberFormat.NumberGroupSeparator = " ";
            return LpBackend.Instance.CurrencyFormat(Value.ToString("#,#.00", numberFormat));
        }
        
        /// <summary>
        /// Orders by descending Priority. For parts with priorities 1, 5 and 3, List.Sort with this
        /// comparison gives 5, 3, 1. Equal priorities return 0, and List.Sort is not stable, so
        /// their relative order is not kept.
        /// </summary>
        public static int PriorityComparator(BillPart first, BillPart second)
        {
            if (first.Priority != second.Priority)
            {
                return first.Priority > second.Priority ? -1 : 1;
            }
            else
            {
                return 0;
            }
        }
    }
}
