/*
 * Period kinds; Interval is the only one, reported by PeriodInterval.
 */
namespace BackendLibrary.Utils.i18n
{
    public enum PeriodType
    {
        Interval
    }
}
