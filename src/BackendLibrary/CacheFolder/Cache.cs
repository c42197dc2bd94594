/*
 * Reads, writes and deletes app files under paths from IsolatedStorage.GetFilePath, wrapping
 * failures in Lp exceptions that carry the file name. Objects are saved as DataContract XML,
 * turned into UTF-8 text and encrypted by Crypto. Loading decrypts them and deserializes with the
 * type the caller gives. Missing files load as null.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.Exceptions;
using EngineFolder.CacheFolder;

namespace BackendLibrary.CacheFolder
{
    /// <summary>
    /// Файлы приложения в IsolatedStorage; объекты - DataContract, зашифрованные Crypto.
    /// </summary>
    public abstract class Cache
    {
        /// <summary>
        /// Serializes file reads, writes and deletes across threads in this process; FileExists and
        /// the file listing do not take it.
        /// </summary>
        private static readonly object FilesLock = new object();

        public static void CryptoSaveObject(string fileName, object obj, FileMode fileMode)
        {
            using (var stream = new MemoryStream())
            {
                // The serializer uses the object's runtime type, so CryptoLoadObject must be given
                // that same type to read it back.
                new DataContractSerializer(obj.GetType()).WriteObject(stream, obj);
                SaveBytesToFile(fileName, Crypto.Encrypt(Encoding.UTF8.GetString(stream.ToArray())), fileMode);
            }
        }

        /// <summary>
        /// null, если файла нет.
        /// </summary>
        public static object CryptoLoadObject(string fileName, Type type)
        {
            // Read outside the try, so read failures keep their own LpCantLoadFileException and
            // are not wrapped twice; decryption and deserialization failures are wrapped below.
            var bytes = LoadBytesFromFile(fileName);
            if (bytes == null)
            {
                return null;
            }
            try
            {
                var xml = Encoding.UTF8.GetBytes(Crypto.Decrypt(bytes));
                return new DataContractSerializer(type).ReadObject(new MemoryStream(xml));
            }
            catch (Exception e)
            {
                throw new LpCantLoadFileException(fileName, e);
            }
        }

        public static void SaveStringToFile(string fileName, string text, FileMode fileMode)
        {
            SaveBytesToFile(fileName, Encoding.UTF8.GetBytes(text), fileMode);
        }

        public static string LoadStringFromFile(string fileName)
        {
            var bytes = LoadBytesFromFile(fileName);
            return bytes == null ? null : Encoding.UTF8.GetString(bytes);
        }

        public static bool FileExists(string fileName)
        {
            return File.Exists(IsolatedStorage.GetFilePath(fileName));
        }

        public static void DeleteFile(string fileName)
        {
            try
            {
                lock (FilesLock)
                {
                    // File.Delete does not throw for a missing file, so deleting an absent file
                    // succeeds.
                    File.Delete(IsolatedStorage.GetFilePath(fileName));
                }
            }
            catch (Exception e)
            {
                throw new LpCantDeleteFileException(fileName, e);
            }
        }

        public static void DeleteAllFilesWithFilter(Func<string, bool> filter)
        {
            // The filter sees bare file names. A failing delete throws and leaves the remaining
            // files in place.
            foreach (var fileName in IsolatedStorage.GetFileNames().Where(filter))
            {
                DeleteFile(fileName);
            }
        }

        protected static void SaveBytesToFile(string fileName, byte[] bytes, FileMode fileMode)
        {
            try
            {
                lock (FilesLock)
                {
                    // fileMode decides how an existing file is treated: Create truncates and
                    // replaces it, and Append writes at its end.
                    using (var stream = new FileStream(IsolatedStorage.GetFilePath(fileName), fileMode, FileAccess.Write))
                    {
                        stream.Write(bytes, 0, bytes.Length);
                    }
                }
            }
            catch (Exception e)
            {
                throw new LpCantSaveFileException(fileName, e);
            }
        }

        /// <summary>
        /// null, если файла нет.
        /// </summary>
        protected static byte[] LoadBytesFromFile(string fileName)
        {
            try
            {
                lock (FilesLock)
                {
                    var path = IsolatedStorage.GetFilePath(fileName);
                    // The existence check and the read share one lock, so a delete through this
                    // class cannot fall between them; a missing file gives null.
                    return File.Exists(path) ? File.ReadAllBytes(path) : null;
                }
            }
            catch (Exception e)
            {
                throw new LpCantLoadFileException(fileName, e);
            }
        }
    }
}
