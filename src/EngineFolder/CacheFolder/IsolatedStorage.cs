/*
 * Lists the files in the personal folder and builds paths into it. The folder is resolved again on
 * each access and created when missing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace EngineFolder.CacheFolder
{
    /// <summary>
    /// Папка файлов приложения.
    /// </summary>
    public static class IsolatedStorage
    {
        private static string Folder =>
            Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);

        public static List<string> GetFileNames()
        {
            // Returns bare names, not paths. GetFilePath turns a name back into a full path.
            return Directory.GetFiles(Folder).Select(Path.GetFileName).ToList();
        }

        public static string GetFilePath(string fileName)
        {
            return Path.Combine(Folder, fileName);
        }
    }
}
