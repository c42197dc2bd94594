/*
 * Writes the shared model to the cache while the engine is running, and refuses to save a model
 * that has no client id or has public id 0. Before saving, it copies the engine's promo-code flag
 * back into the model, the reverse of the copy made when loading.
 */
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.CacheFolder;

namespace BackendLibrary.Backend.TasksFolder
{
    public class SaveModelToCacheTask : Task
    {
        public SaveModelToCacheTask()
            : base("SaveModelToCacheTask", true)
        {
        }

        public override void ExecuteTask()
        {
            // When the engine is not running, the task is a silent no-op.
            if (!Engine.IsRunning())
            {
                return;
            }

            if (string.IsNullOrEmpty(Engine.Instance.Model.ClientId) || Engine.Instance.Model.PublicId == 0)
            {
                throw new LpNecessaryTaskFailedException("Empty clientId in current model");
            }

            Engine.Instance.Model.DoNotAskUserAboutPromoCodeAnymore =
                Engine.DoNotAskUserAboutPromoCodeAnymore;
            ModelCache.SaveModel();
        }
    }
}
