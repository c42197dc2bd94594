/*
 * Keeps string ids in one cache file; every change reads the whole list, edits it and writes it
 * back over the file.
 */
using System.Collections.Generic;

namespace BackendLibrary.CacheFolder
    {
    public class PushCache : Cache
        {
        public const string PushCacheFileName = "push_cache_file";

        public static void Save(string id)
            {
            // A failed or empty read restarts the list empty, so the save overwrites the old file;
            // duplicates are kept.
            List<string> ids = Load() ?? new List<string>();
            ids.Add(id);

            CryptoSaveObject ( PushCacheFileName, ids, System.IO.FileMode.Create );
            }

        public static List<string> Load()
            {
            try
                {
                return CryptoLoadObject ( PushCacheFileName, typeof ( List<string> ) ) as List<string>;
                }
            catch
                {
                return null;
                }
            }

        public static void Delete()
            {
            DeleteFile ( PushCacheFileName);
            }

        public static void DeleteId(string id)
            {
            List<string> ids = Load() ?? new List<string>();
            // Remove drops only the first match, and the list is rewritten even when nothing
            // matched.
            ids.Remove(id);

            CryptoSaveObject(PushCacheFileName, ids, System.IO.FileMode.Create);
            }
        }
    }
