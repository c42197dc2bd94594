/*
 * Stores analytics sessions as JSON files in isolated storage, one per session, named Prefix plus
 * the session id. Saving happens only when PartnerId equals 2029. Loading returns either the
 * session with the highest id or all finished sessions, and deleting removes a file by id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using AnalyticsFolder;
using BackendLibrary;
using BackendLibrary.CacheFolder;
using Newtonsoft.Json;

namespace EngineFolder.CacheFolder
{
    public class AnalyticsCache : Cache
    {
        public const string Prefix = "bb_";

        public static void SaveSession(AnalyticsSession session)
        {
            if (LpBackend.Instance.PlatformConfiguration.PartnerId != 2029)
            {
                return;
            }

            var stringBuilder = new StringBuilder();
            using (var stringWriter = new StringWriter(stringBuilder))
            {
                // TypeNameHandling.Auto writes type names for entries whose runtime type differs
                // from AnalyticsEntry, so the subclasses come back on load.
                JsonSerializer.Create(new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto }).Serialize(stringWriter, session);
            }

            var json = stringBuilder.ToString();
            // FileMode.Create overwrites the earlier file for the same id, so each save replaces
            // the whole session.
            SaveStringToFile(Prefix + session.SessionId, json, FileMode.Create);
        }

        public static AnalyticsSession GetLastAnalyticsSession()
        {
            AnalyticsSession analyticsSession = null;

            var fileNames = IsolatedStorage.GetFileNames();

            var sessionIds = fileNames
                .Where(s => s.StartsWith(Prefix))
                .Select(name => Convert.ToInt64(name.Replace(Prefix, "")))
                .ToList();

            if (sessionIds.Count > 0)
            {
                // Ids are start times in milliseconds, so after a numeric sort the last id is the
                // most recently started session; for example 1500 sorts after 900, which a string
                // sort would not do.
                sessionIds.Sort();
                var json = LoadStringFromFile(Prefix + sessionIds[sessionIds.Count - 1]);

                analyticsSession = JsonSerializer.Create(new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto }).Deserialize(new JsonTextReader(new StringReader(json)), typeof(AnalyticsSession)) as AnalyticsSession;
            }

            return analyticsSession;
        }

        public static List<AnalyticsSession> GetAnalyticsSessions(out string logToSend)
        {
            var analyticsSessions = new List<AnalyticsSession>();

            var fileNames = IsolatedStorage.GetFileNames();
            var stringBuilder = new StringBuilder();

            foreach (var name in fileNames.Where(s => s.StartsWith(Prefix)))
            {
                var json = LoadStringFromFile(name);
                var analyticsSession = JsonSerializer.Create(new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto }).Deserialize(new JsonTextReader(new StringReader(json)), typeof(AnalyticsSession)) as AnalyticsSession;
                //выбираем только сессии с окончанием
                if (analyticsSession != null && analyticsSession.EndTimestamp > 0)
                {
                    analyticsSessions.Add(analyticsSession);

                    // The raw JSON of each kept session is appended to the text returned through
                    // logToSend.
                    stringBuilder.AppendLine(json);
                }
            }

            logToSend = stringBuilder.ToString();

            return analyticsSessions;
        }

        public static void DeleteSession(AnalyticsSession session)
        {
            DeleteFile(Prefix + session.SessionId);
        }
    }
}
