/*
 * Keeps one PersistenceFields object in a fixed cache file and moves it between that file and
 * Engine.Instance.PersistenceFields. Saving writes the engine's current object; loading swaps it
 * into the engine only on a non-null read, while the AsObject variant just returns it.
 */
using System.Runtime.Serialization;
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.CacheFolder
    {
    public class PersistenceCache : Cache
        {
        private const string PersistenceFieldsFileName = "persistenceFields";

        public static void SavePersistenceFields()
            {
            // FileMode.Create overwrites any earlier file, keeping only the latest snapshot.
            CryptoSaveObject ( PersistenceFieldsFileName, Engine.Instance.PersistenceFields, System.IO.FileMode.Create );
            }

        public static void DeletePersistenceFields()
            {
            DeleteFile ( PersistenceFieldsFileName );
            }

        public static bool PersistenceFieldsExist()
            {
            return FileExists ( PersistenceFieldsFileName );
            }

        public static void LoadPersistenceFields()
            {
            object obj = CryptoLoadObject ( PersistenceFieldsFileName, typeof ( PersistenceFields ) );

            // A null read leaves the engine's current fields untouched; an object of another type
            // makes the cast below throw.
            if (obj != null)
                {
                Engine.Instance.PersistenceFields = ( PersistenceFields ) obj;
                }
            }

        public static PersistenceFields LoadPersistenceFieldsAsObject()
            {
            // Here a wrong-typed result becomes null instead of an exception.
            return CryptoLoadObject ( PersistenceFieldsFileName, typeof ( PersistenceFields ) ) as PersistenceFields;
            }
        }

    [System.Serializable]
    [DataContract]
    public class PersistenceFields
        {
        [DataMember]
        public int PartnerId{ get; set; }
        [DataMember]
        public string ServerUrl{ get; set; }
        [DataMember]
        public bool UseIpAddress { get; set; }
        [DataMember]
        public int SelectedCityId { get; set; }
        [DataMember]
        public int SelectedLanguageId { get; set; }
        [DataMember]
        public bool WPCanUseGeolocation = true;

        /// <summary>
        /// Defaults come from the static configuration, with city and language 0.
        /// </summary>
        public PersistenceFields()
            {
            PartnerId = TorriDor.Configuration.Configuration.PartnerId;
            ServerUrl = TorriDor.Configuration.Configuration.ServerUrl;
            UseIpAddress = true;
            SelectedCityId = 0;
            SelectedLanguageId = 0;
            }
        }
    }
