/*
 * Uploads buffered log entries to the server's log endpoint in batches of up to 1000. Debug
 * entries are dropped when no entry is an error. The upload is skipped unless one of four things
 * holds: two hours have passed since the last send, an error is present, the buffer reaches 1000
 * entries, or the caller forces it.
 */
using System.Linq;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.TasksFolder
{
    public class SendLogsTask : Task
    {
        private readonly bool _isNecessarySend;

        public SendLogsTask(bool isNecessarySend, bool isNecessaryTask = false)
            : base("SendLogsTask", isNecessaryTask)
        {
            _isNecessarySend = isNecessarySend;
        }

        public override void ExecuteTask()
        {
            // Without a connection, the task returns at once and leaves every log entry in place.
            if (Engine.NetworkState == NetworkState.NoInternetConnection)
            {
                return;
            }
            const int maxLogsToSend = 1000;
            long timestampDif = LpDateTime.DateTimeTotalMillis(LpDateTime.Now) - LpLogger.LastSendingLogsTimestamp;
            var logs = LpLogger.GetLogs();
            // Debug entries are removed from the upload only when no entry is an error, so a batch
            // containing an error keeps its debug lines.
            if (logs.All(log => log.LogLevel != LogLevel.Error))
            {
                logs = logs.Where(log => log.LogLevel != LogLevel.Debug).ToList();
            }
            // 7,200,000 ms is two hours, and all four conditions must hold for the upload to be
            // skipped.
            if (timestampDif < 7200000 && !logs.Any(log => log.LogLevel == LogLevel.Error) &&
                logs.Count < maxLogsToSend && !_isNecessarySend)
                return;
            var project = Engine.Instance != null && Engine.Instance.Model != null
                ? Engine.Instance.Model.ClientId
                : "YOUR_DEFAULT_PROJECT_ID";
            while (logs.Count > 0)
            {
                var logsToSend = logs.Take(maxLogsToSend).ToArray();
                var logsRequest = new LogRequest(logsToSend, null, project);

                var requestString = logsRequest.GenerateRequestAndCatchExceptions();
                // Entries are deleted from the logger only when the request was built and the
                // server replied with a non-empty body.
                if (!string.IsNullOrWhiteSpace(requestString) &&
                    !string.IsNullOrWhiteSpace(ServerRequester.SendPostRequest(requestString, "log").Result))
                {
                    LpLogger.DeleteLogs(logsToSend);
                }
                LpLogger.LastSendingLogsTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.Now);
                // The local list shrinks after every batch, whether or not it was sent, so the
                // loop always ends. For example, 2,500 entries go out as 1,000, 1,000 and 500, and
                // a failed batch is not retried in this run.
                logs.RemoveRange(0, logsToSend.Length);
            }
        }
    }
}
