/*
 * Holds a coupon's validity window as two server-time millisecond timestamps. It tests whether the
 * server's current UTC time falls inside, with the begin inclusive and the end exclusive.
 */
using System;
using System.Runtime.Serialization;
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Utils.i18n
{
    /// <summary>
    /// Период действия купона: с BeginTimestamp до EndTimestamp (мс с 1970, время сервера).
    /// </summary>
    [Serializable]
    [DataContract]
    public class PeriodInterval
    {
        [DataMember]
        public readonly long BeginTimestamp;

        [DataMember]
        public readonly long EndTimestamp;

        /// <summary>
        /// Not virtual, so it returns Interval for derived types such as DaysOfWeekInterval as
        /// well.
        /// </summary>
        public PeriodType PeriodType
        {
            get { return PeriodType.Interval; }
        }

        public PeriodInterval(long beginTimestamp, long endTimestamp)
        {
            BeginTimestamp = beginTimestamp;
            EndTimestamp = endTimestamp;
        }

        public bool IsIntervalAvailablePresent()
        {
            long now = LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow);
            // With begin 1000 and end 2000, a now of 1000 is inside, while a now of 2000 is not.
            return BeginTimestamp <= now && now < EndTimestamp;
        }
    }
}
