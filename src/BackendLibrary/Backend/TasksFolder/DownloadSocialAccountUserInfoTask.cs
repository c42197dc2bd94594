namespace BackendLibrary.Backend.TasksFolder
{
    using Backend.EngineFolder;
    using Backend.EngineFolder.Network;
    using Backend.ModelFolder;
    using Backend.Network.Requests;
    using Backend.Network.Responses;
    using Exceptions;
    using LogFolder;
    using SocialNetworks;

    /// <summary>
    /// Скачивает информацию о пользователе из социальной сети.
    /// </summary>
    public class DownloadSocialAccountUserInfoTask : Task
    {
        private readonly SocialAccount _socialAccount;

        /// <summary>
        /// Скачивает информацию о пользователе из социальной сети.
        /// </summary>
        public DownloadSocialAccountUserInfoTask(SocialAccount socialAccount)
            : base("DownloadSocialAccountUserInfoTask: " + socialAccount.NetworkType, false)
        {
            _socialAccount = socialAccount;
        }

        /// <summary>
        /// Both checks return quietly rather than throw, so a logged-out account or a lost
        /// connection does not count as a failure.
        /// </summary>
        public override void ExecuteTask()
        {
            if (!LpBackend.Instance.IsLoggedIn(_socialAccount.NetworkType))
            {
                // Пользователь не авторизован в данной соцсети. Ничего делать не нужно
                return;
            }

            if (Engine.NetworkState == NetworkState.NoInternetConnection)
            {
                return;
            }

            SocialAccount.DownloadUserInfo(_socialAccount);

            // Scheduled after the download so the fetched user info is persisted.
            Engine.ScheduleSaveModelImmediately();
        }
    }
}
