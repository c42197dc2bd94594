/*
 * A background task that, only when PartnerId equals 2029, loads all finished analytics sessions
 * with their JSON log and returns early when the log is empty or whitespace.
 */
using BackendLibrary;
using BackendLibrary.Backend.TasksFolder;
using EngineFolder.CacheFolder;

namespace EngineFolder.TasksFolder
{
    public class SendAnalyticsTask : Task
    {
        public SendAnalyticsTask() : base("SendAnalyticsTask", false)
        {
        }

        public override void ExecuteTask()
        {
            if (LpBackend.Instance.PlatformConfiguration.PartnerId != 2029)
            {
                return;
            }

            // Any exception from reading or parsing the cached sessions is swallowed, so the task
            // ends quietly.
            try
            {
                string logToSend;
                if (AnalyticsCache.GetAnalyticsSessions(out logToSend).Count < 0)
                {
                    return;
                }

                if (string.IsNullOrWhiteSpace(logToSend))
                {
                    return;
                }
            }
            catch
            {
                //пофиг на аналитику
            }
        }
    }
}
