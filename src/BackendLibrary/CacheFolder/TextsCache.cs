/*
 * Caches server texts in one file per version and removes the files of other versions.
 */
using System;
using BackendLibrary.TextsFolder;

namespace BackendLibrary.CacheFolder
    {
    public class TextsCache : Cache
        {
        private const string TextsPrefix = "texts_";

        private static string GetTextsFileName(long version)
            {
            // For example, version 42 maps to texts_42.
            return TextsPrefix + version;
            }

        public static void SaveTexts(ServerTexts texts)
            {
            CryptoSaveObject ( GetTextsFileName ( texts.Version ), texts, System.IO.FileMode.Create );
            }

        public static ServerTexts LoadTexts(long version)
            {
            object obj = Cache.CryptoLoadObject ( GetTextsFileName ( version ), typeof ( ServerTexts ));

            if (obj == null) 
                {
                return null;
                }

            return (ServerTexts) obj;
            }

        public static void DeleteOldTexts ( long currentVersion )
            {
            // Any file whose name starts with the prefix is deleted unless it is exactly the
            // current version's name, so texts_42 survives for version 42 while texts_41 goes.
            DeleteAllFilesWithFilter ( s => s.StartsWith ( TextsPrefix ) && s != GetTextsFileName  ( currentVersion ) );
            }
        }
    }
