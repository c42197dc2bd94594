/*
 * Builds the log request in three parts: a project attribute, a logs list with one log element per
 * entry, and the analytics text written last.
 */
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.Network.Requests
{
    /// <summary>
    /// &lt;logs&gt;&lt;log level="Error" timestamp="…"&gt;&lt;message/&gt;&lt;/log&gt;&lt;/logs&gt; и сессии аналитики (текст), если есть.
    /// </summary>
    public class LogRequest : Request
    {
        /// <summary>
        /// The array passed in is stored as is, not copied, and is only read when Generate runs.
        /// </summary>
        private readonly Log[] _logs;
        private readonly string _analytics;
        private readonly string _project;

        public LogRequest(Log[] logs, string analytics, string project)
            : base("log")
        {
            _logs = logs;
            _analytics = analytics;
            _project = project;
        }

        public override void Generate()
        {
            StartRequest();
            Writer.WriteAttribute("project", _project);
            // A logs element is written even for an empty array. A null array makes the foreach in
            // WriteItems throw; GenerateRequestAndCatchExceptions catches that, logs it and
            // returns null.
            Writer.WriteItems("logs", _logs, log =>
            {
                Writer.WriteStartElement("log");
                Writer.WriteAttribute("level", log.LogLevel);
                Writer.WriteAttribute("timestamp", log.Timestamp);
                // The message goes into a CDATA child rather than an attribute. A null message
                // writes no message element.
                Writer.WriteText("message", log.Message);
                Writer.WriteEndElement();
            });
            // A null analytics string adds no analytics element.
            Writer.WriteText("analytics", _analytics);
            EndRequest();
        }
    }
}
