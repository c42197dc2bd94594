/*
 * Delivery working hours for one weekday, built from a short day name and two hour:minute strings.
 * A static check tells whether delivery is open at a given day and time according to the menu's
 * DeliveryWorkingHours.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.ModelFolder
{
    [Serializable]
    [DataContract]
    public class DeliveryDay
    {
        [DataMember]
        public DayOfWeek Day;

        [DataMember]
        public TimeSpan TimeFrom;

        [DataMember]
        public TimeSpan TimeTo;

        public DeliveryDay(string day, string timeFrom, string timeTo)
        {
            // Only the lowercase names mon to sun are matched; any other value leaves Day at its
            // default, Sunday.
            switch (day)
            {
                case "mon":
                    Day = DayOfWeek.Monday;;
                    break;
                case "tue":
                    Day = DayOfWeek.Tuesday;;
                    break;
                case "wed":
                    Day = DayOfWeek.Wednesday;;
                    break;
                case "thu":
                    Day = DayOfWeek.Thursday;;
                    break;
                case "fri":
                    Day = DayOfWeek.Friday;;
                    break;
                case "sat":
                    Day = DayOfWeek.Saturday;;
                    break;
                case "sun":
                    Day = DayOfWeek.Sunday;;
                    break;
            }
            // Each time is split on the colon into hours and minutes, so 09:30 becomes 9 h 30 min;
            // a string without a colon or with non-numeric parts throws.
            var timeFromHours = Convert.ToInt32(timeFrom.Split(':')[0]);
            var timeToHours = Convert.ToInt32(timeTo.Split(':')[0]);
            var timeFromMinutes = Convert.ToInt32(timeFrom.Split(':')[1]);
            var timeToMinutes = Convert.ToInt32(timeTo.Split(':')[1]);
            TimeFrom = new TimeSpan(timeFromHours, timeFromMinutes, 0);
            TimeTo = new TimeSpan(timeToHours, timeToMinutes, 0);
        }

        public static bool IsDeliveryAvaliable(DayOfWeek day, TimeSpan time)
        {
            var workingHours = Engine.Instance.Model.Menu.DeliveryWorkingHours;
            if (workingHours == null)
            {
                return true;
            }
            // Only the first entry for the day is checked, with both bounds inclusive: hours 10:00
            // to 22:00 accept 22:00. A day with no entry yields false, the default of bool. No
            // hours list at all means delivery is always available.
            return workingHours.Where(workingDay => workingDay.Day == day).Select(workingDay => time >= workingDay.TimeFrom && time <= workingDay.TimeTo).FirstOrDefault();
        }
    }
}
