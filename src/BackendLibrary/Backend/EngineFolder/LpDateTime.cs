using System;

namespace BackendLibrary.Backend.EngineFolder
{
    /// <summary>
    /// Время клиента, сервера и партнера. Разницу часов клиента и сервера (Model.TimeDiffClientServer) ставит RegisterTask.
    /// </summary>
    public static class LpDateTime
    {
        /// <summary>
        /// Начало отсчета меток времени (мс с 1970 года, UTC).
        /// </summary>
        public static readonly DateTime DefaultDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static DateTime Now => DateTime.Now;

        public static DateTime UtcNow => DateTime.UtcNow;

        /// <summary>
        /// Falls back to client UTC when there is no engine or model. Example: with
        /// TimeDiffClientServer = 3000, this returns client UTC minus 3 s.
        /// </summary>
        public static DateTime ServerUtcNow
        {
            get
            {
                var model = Engine.Instance == null ? null : Engine.Instance.Model;
                return DateTime.UtcNow.AddMilliseconds(model == null ? 0 : -model.TimeDiffClientServer);
            }
        }

        /// <summary>
        /// Время в часовом поясе партнера (Model.TimeZoneOffset).
        /// </summary>
        public static DateTime PartnerNow
        {
            get
            {
                var model = Engine.Instance.Model;
                // An empty TimeZoneOffset gives plain server UTC.
                return ServerUtcNow.AddMilliseconds(string.IsNullOrEmpty(model.TimeZoneOffset) ? 0 : model.GetTimeZoneOffsetMillis());
            }
        }

        public static long DateTimeTotalMillis(DateTime dateTime)
        {
            // Local and Unspecified values are converted to UTC first. Example: 1970-01-01
            // 00:00:01 UTC gives 1000.
            return (long) (dateTime.ToUniversalTime() - DefaultDateTime).TotalMilliseconds;
        }

        public static long DateTimeTotalSeconds(DateTime dateTime)
        {
            // Integer division truncates toward zero: 1999 ms gives 1, and -1500 ms gives -1.
            return DateTimeTotalMillis(dateTime) / 1000;
        }
    }
}
