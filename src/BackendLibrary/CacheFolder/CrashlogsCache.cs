/*
 * Keeps log entries in one encrypted file across restarts. SaveCrashLogs appends by rewriting the
 * whole list, and TakeCrashLogs reads the list and deletes the file. Both run under one shared
 * lock, so a save cannot fall between a take's read and its delete.
 */
using System.Collections.Generic;
using System.IO;
using BackendLibrary.LogFolder;

namespace BackendLibrary.CacheFolder
{
    /// <summary>
    /// Записи лога, которые должны пережить перезапуск приложения; LpLogger забирает их на отправку.
    /// </summary>
    public class CrashlogsCache : Cache
    {
        private const string CrashlogsFileName = "crashlogs";
        private static readonly object Lock = new object();

        public static void SaveCrashLogs(params Log[] logs)
        {
            lock (Lock)
            {
                // Read-modify-write: the stored list is loaded first, because FileMode.Create
                // overwrites the file and the earlier entries would otherwise be lost.
                var savedLogs = LoadCrashLogs();
                savedLogs.AddRange(logs);
                CryptoSaveObject(CrashlogsFileName, savedLogs, FileMode.Create);
            }
        }

        public static List<Log> TakeCrashLogs()
        {
            lock (Lock)
            {
                var logs = LoadCrashLogs();
                DeleteFile(CrashlogsFileName);
                return logs;
            }
        }

        private static List<Log> LoadCrashLogs()
        {
            return CryptoLoadObject(CrashlogsFileName, typeof(List<Log>)) as List<Log> ?? new List<Log>();
        }
    }
}
