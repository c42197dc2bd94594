/*
 * Keeps per-install facts in small text files through Cache. The builds that have run are stored
 * as a comma-separated list, and two counters as decimal text. A flag file marks the first loading
 * as done by its mere presence. Every write replaces the whole file with FileMode.Create, and each
 * update is a load followed by a save.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BackendLibrary.LogFolder;

namespace BackendLibrary.CacheFolder
{
    /// <summary>
    /// Сведения об установке: сборки приложения, которые на ней запускались, счетчики запусков движка, завершена ли первая
    /// загрузка.
    /// </summary>
    public class ApplicationInfoCache : Cache
    {
        private const string BuildsFileName = "builds";
        private const string EngineInitializationCountFileName = "engine_initialization_count";
        private const string EngineSuccessfullyStartsCountFileName = "engine_successfully_starts_count";
        private const string InitialLoadingCompletedFileName = "initial_loading_completed";

        public static bool HasBuild(int build)
        {
            return LoadBuilds().Contains(build);
        }

        public static void SaveBuild(int build)
        {
            var builds = LoadBuilds();
            // The build is appended even if already listed, so saving 101 onto "100,101" writes
            // "100,101,101"; HasBuild is unaffected.
            builds.Add(build);
            SaveStringToFile(BuildsFileName, string.Join(",", builds), FileMode.Create);
        }

        public static void DeleteAllBuilds()
        {
            DeleteFile(BuildsFileName);
        }

        /// <summary>
        /// true, если на установке уже запускались сборки (обновление).
        /// </summary>
        public static bool PrintAllPreviousBuilds()
        {
            var builds = LoadBuilds();
            // With no builds, this logs an empty list and returns false.
            LpLogger.LOG_I("Previous builds: " + string.Join(", ", builds));
            return builds.Count > 0;
        }

        public static int GetEngineInitializationCount()
        {
            return LoadCount(EngineInitializationCountFileName);
        }

        public static void IncrementEngineInitializationCount()
        {
            IncrementCount(EngineInitializationCountFileName);
        }

        public static int GetEngineSuccessfullyStartsCount()
        {
            return LoadCount(EngineSuccessfullyStartsCountFileName);
        }

        public static void IncrementEngineSuccessfullyStartsCount()
        {
            IncrementCount(EngineSuccessfullyStartsCountFileName);
        }

        public static bool IsInitialLoadingCompleted()
        {
            // Only the file's presence counts; its content is never read.
            return FileExists(InitialLoadingCompletedFileName);
        }

        public static void SetInitialLoadingCompleted(bool completed = true)
        {
            if (completed)
            {
                SaveStringToFile(InitialLoadingCompletedFileName, bool.TrueString, FileMode.Create);
            }
            else
            {
                DeleteFile(InitialLoadingCompletedFileName);
            }
        }

        private static List<int> LoadBuilds()
        {
            var builds = LoadStringFromFile(BuildsFileName);
            // A missing or empty file gives an empty list, and any entry that is not an integer
            // makes int.Parse throw.
            return string.IsNullOrEmpty(builds) ? new List<int>() : builds.Split(',').Select(int.Parse).ToList();
        }

        private static int LoadCount(string fileName)
        {
            var count = LoadStringFromFile(fileName);
            // A missing file counts as 0, while an empty or non-numeric file makes int.Parse
            // throw.
            return count == null ? 0 : int.Parse(count);
        }

        private static void IncrementCount(string fileName)
        {
            // Reads, increments and writes back: "4" becomes "5", and a missing file becomes "1".
            SaveStringToFile(fileName, (LoadCount(fileName) + 1).ToString(), FileMode.Create);
        }
    }
}
