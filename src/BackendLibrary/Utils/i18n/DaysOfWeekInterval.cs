using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BackendLibrary.Utils.i18n
{
    /// <summary>
    /// Период действия купона по дням недели внутри интервала BeginTimestamp - EndTimestamp.
    /// </summary>
    [Serializable]
    [DataContract]
    public class DaysOfWeekInterval : PeriodInterval
    {
        [DataMember]
        public readonly List<DayOfWeek> DaysOfWeek;

        public DaysOfWeekInterval(long beginTimestamp, long endTimestamp, List<DayOfWeek> daysOfWeek)
            : base(beginTimestamp, endTimestamp)
        {
            DaysOfWeek = daysOfWeek;
        }
    }
}
