/*
 * Restores engine state from the on-disk model cache at startup and prepares it for use. Once the
 * cached model loads, the task copies the promo-code flag into the engine and checks that the
 * client identity is present. It then prunes expired cards, orders sections, sets the server log
 * level and re-queues unseen messages. Finally it clears any delivery cart, picks an image server
 * and loads geofencing data.
 */
using System.Linq;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.CacheFolder;
using BackendLibrary.LogFolder;
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.TasksFolder
{
    public class LoadModelFromCacheTask : Task
    {
        public LoadModelFromCacheTask()
            : base("LoadModelFromCacheTask", true)
        {
        }

        public override void ExecuteTask()
        {
            // If the cache cannot be loaded, the task ends quietly without throwing, and none of
            // the later steps run.
            if (!ModelCache.LoadModel())
            {
                return;
            }
            // The engine-level flag mirrors the model value, and SaveModelToCacheTask copies it
            // back into the model before saving.
            Engine.DoNotAskUserAboutPromoCodeAnymore = Engine.Instance.Model.DoNotAskUserAboutPromoCodeAnymore;

            // A cached model with no client id, or with public id 0, is treated as unusable and
            // fails this necessary task.
            if (string.IsNullOrEmpty(Engine.Instance.Model.ClientId) || Engine.Instance.Model.PublicId == 0)
            {
                throw new LpNecessaryTaskFailedException("Empty clientId in loaded model");
            }

            EngineUtils.FilterExpiredCards();

            //Sort sections in proper order.
            Engine.Instance.Model.SortSections();

            LpLogger.MinLevelToServer = Engine.Instance.Model.LogLevel;
            CreateMessagesFromCached();

            if (Engine.Instance.Model.IsFeatureActive("delivery") &&
                Engine.Instance.Model.Menu != null)
            {
                // Any cart left in the cache is emptied, and a save is scheduled so the cache
                // matches.
                Engine.Instance.Model.Menu.SetDeliveryCartEmpty();
                Engine.ScheduleSaveModelImmediately();
            }
            //Set current image server.
            if (Engine.Instance.Model.ImageServers == null ||
                Engine.Instance.Model.ImageServers.Count == 0)
            {
                throw new LpNecessaryTaskFailedException("No imageServer found in cache");
            }

            // The check above guarantees at least one server, and the first one becomes current.
            Engine.CurrentImageServer = Engine.Instance.Model.ImageServers[0];

            Engine.GeofencingModule = GeofencingCache.Load();
        }

        private void CreateMessagesFromCached()
        {
            // Only messages not yet shown are re-created, so messages already seen are not queued
            // again.
            var messages = Engine.Instance.Model.Messages.Where(message => !message.WasShown);
            foreach (var m in messages)
            {
                Engine.Instance.MessageCenter.AddMessage(ServerMessage.CreateMessageFromCached(m));
            }
        }
    }
}
