using System.IO;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.LogFolder;

namespace BackendLibrary.CacheFolder
{
    public class ModelCache : Cache
    {
        private const string ModelFileName = "model";

        public static void SaveModel()
        {
            // Held while serializing so other code holding Model.Lock cannot change the model
            // mid-save.
            lock (Model.Lock)
            {
                CryptoSaveObject(ModelFileName, Engine.Instance.Model, FileMode.Create);
            }
        }

        /// <summary>
        /// Модель из кэша становится моделью движка. Если она испорчена, данные стираются и пользователя просят перезапустить
        /// приложение.
        /// </summary>
        public static bool LoadModel()
        {
            Model model = null;
            try
            {
                model = LoadModelAsObject();
            }
            catch (LpCantLoadFileException e)
            {
                LpLogger.LOG_E("Cant load model from cache", e);
            }
            // Covers both a failed load, where model stays null, and a loaded but incorrect model.
            // The engine's current model is left unchanged in that case.
            if (!Model.IsModelCorrect(model))
            {
                FailEventsHandler.DeleteFilesInCache(true, false, false, false, false, false, false);
                FailEventsHandler.OnWipeWithRestartMessage();
                return false;
            }
            Engine.Instance.Model = model;
            return true;
        }

        public static Model LoadModelAsObject()
        {
            return CryptoLoadObject(ModelFileName, typeof(Model)) as Model;
        }

        /// <summary>
        /// Удаляет модель; без нее загрузка снова будет первой.
        /// </summary>
        public static void DeleteModel()
        {
            DeleteFile(ModelFileName);
            // Cleared together with the file, so the next start goes through initial loading
            // again.
            ApplicationInfoCache.SetInitialLoadingCompleted(false);
        }

        /// <summary>
        /// Клиент, которого выдал сервер (регистрация, смена города), сохраняется сразу вместе с моделью.
        /// </summary>
        public static void SaveClientId()
        {
            SaveModel();
        }

        public static void DeleteDeviceIdKeychain()
        {
            // Only clears the field in memory; it reaches the cache when the model is next saved.
            Engine.Instance.Model.DeviceIdKeychain = null;
        }
    }
}
