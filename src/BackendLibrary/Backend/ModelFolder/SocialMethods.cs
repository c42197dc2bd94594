/*
 * Stores a social network account in the model slot for its network, so a second account for the
 * same network replaces the first, then schedules an immediate model save. A network type with no
 * case stores nothing but still schedules the save.
 */
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.SocialNetworks;

namespace BackendLibrary.Backend.ModelFolder
{
    public static class SocialMethods
    {
        public static void AddAccount(SocialAccount account)
        {
            lock (Model.Lock)
            {
                switch (account.NetworkType)
                {
                    case SocialAccount.SocialNetworkType.Twitter:
                        Engine.Instance.Model.TwitterAccount = account;
                        break;
                    case SocialAccount.SocialNetworkType.Vkontakte:
                        Engine.Instance.Model.VkontakteAccount = account;
                        break;
                    case SocialAccount.SocialNetworkType.Facebook:
                        Engine.Instance.Model.FacebookAccount = account;
                        break;
                    case SocialAccount.SocialNetworkType.Odnoklassniki:
                        Engine.Instance.Model.OdnoklassnikiAccount = account;
                        break;
                }
            }
            // Scheduled after the lock is released.
            Engine.ScheduleSaveModelImmediately();
        }
    }
}
