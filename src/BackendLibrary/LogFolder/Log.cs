using System.Runtime.Serialization;
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.LogFolder
{
    /// <summary>
    /// Запись лога, которую хранит LpLogger (и CrashlogsCache) до отправки на сервер (LogRequest).
    /// </summary>
    [DataContract]
    public class Log
    {
        [DataMember]
        public LogLevel LogLevel { get; private set; }

        [DataMember]
        public string Message { get; private set; }

        /// <summary>
        /// Время сервера, мс с 1970 года.
        /// </summary>
        [DataMember]
        public long Timestamp { get; private set; }

        public Log(LogLevel logLevel, string message)
        {
            LogLevel = logLevel;
            Message = message;
            Timestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow);
        }
    }
}
