/*
 * Stores one geofencing module in a single encrypted file, which each save overwrites. Load turns
 * a failed read into a warning and a null result, and Delete removes the file.
 */
using System.IO;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder.Geofencing;
using BackendLibrary.LogFolder;

namespace BackendLibrary.CacheFolder
{
    public class GeofencingCache : Cache
    {
        private const string GeofencingFileName = "geofencing";

        public static void Save(GeofencingModule geofencingModule)
        {
            CryptoSaveObject(GeofencingFileName, geofencingModule, FileMode.Create);
        }

        /// <summary>
        /// null, если геозоны не сохранены или их не удалось загрузить.
        /// </summary>
        public static GeofencingModule Load()
        {
            try
            {
                return CryptoLoadObject(GeofencingFileName, typeof(GeofencingModule)) as GeofencingModule;
            }
            catch (LpCantLoadFileException e)
            {
                // An unreadable file is not fatal here: the caller gets null, the same as when
                // nothing was saved.
                LpLogger.LOG_W("Cant load geofences", e);
                return null;
            }
        }

        public static void Delete()
        {
            DeleteFile(GeofencingFileName);
        }
    }
}
