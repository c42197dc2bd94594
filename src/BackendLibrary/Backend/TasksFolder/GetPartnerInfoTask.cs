/*
 * Fetches partner information for the info screen, attaches an image object built from its image
 * URL and version, stores it in the shared model and notifies listeners. If the reply has external
 * registration settings whose UserAuthorized is false, queued tasks are cancelled and the external
 * registration start screen is shown. Necessary runs get three attempts and optional runs one. A
 * blank request or reply throws before the model is touched.
 */
namespace BackendLibrary.Backend.TasksFolder
{
    using Backend.EngineFolder;
    using Backend.EngineFolder.Network;
    using Backend.ModelFolder;
    using Backend.Network.Requests;
    using Backend.Network.Responses;
    using Exceptions;
    using LogFolder;
    using System;
    using UtilsFolder;

    /// <summary>
    /// Получает информацию о партнере, которая находится на информационном экране.
    /// </summary>
    public class GetPartnerInfoTask : Task
    {
        /// <summary>
        /// Получает информацию о партнере, которая находится на информационном экране.
        /// </summary>
        /// <param name="isNecessaryTask">
        /// Флаг, определяющий, является ли данная задача необходимой. При необходимой задаче LoadingScreen не
        /// будет закрыт, пока задача не будет выполнена.
        /// </param>
        public GetPartnerInfoTask(bool isNecessaryTask = false)
            : base(nameof(GetPartnerInfoTask), isNecessaryTask)
        {

        }
        #region Properties
        #endregion

        #region Public methods
        public override void ExecuteTask()
        {
            var request = new GetPartnerInfoRequest();
            var requestString = request.GenerateRequestAndCatchExceptions();
            if (string.IsNullOrWhiteSpace(requestString))
            {
                throw new LpEmptyRequestException();
            }

            int retriesCount = IsNecessaryTask ? 3 : 1;
            string responseString = ServerRequester.SendPostRequest(requestString, "get-partner-info", retriesCount).Result;
            if (string.IsNullOrWhiteSpace(responseString))
            {
                throw new LpNoResponseException();
            }

            var response = new GetPartnerInfoResponse(responseString);
            lock (Model.Lock)
            {
                ApplyResponseToModel(response);
                Engine.ScheduleSaveModelImmediately();
            }
        }

        private void ApplyResponseToModel(GetPartnerInfoResponse response)
        {
            // Built before the info is stored, so the listeners notified below already see
            // InfoScreenImage set; the image itself is not loaded here.
            response.PartnerInfo.InfoScreenImage = LPImage.CreateInfoScreenImage(response.PartnerInfo.ImageUrl, response.PartnerInfo.Version);

            // При необходимости, картинка подгрузится в методе Engine.ScheduleDownloadAllMissingImagesInBackground.
            Engine.Instance.Model.PartnerInfo = response.PartnerInfo;
            // Called inside the model lock, right after the new partner info is in place.
            LpBackend.Instance.OnPartnerInfoChanged();

            // Both levels are checked for null, so a reply with no integration or no registration
            // settings skips this block entirely.
            if (response.PartnerInfo.ExternalIntegration != null &&
                response.PartnerInfo.ExternalIntegration.ExternalRegistrationSettings != null)
            {
                if (response.PartnerInfo.ExternalIntegration.ExternalRegistrationSettings.UserAuthorized == false)
                {
                    // Cancelling queued tasks first means the pending work does not continue while
                    // the registration start screen is shown.
                    TaskDispatcher.Instance().CancelTasks();
                    LpBackend.Instance.Frontend.ShowExternalRegistrationStartScreen();
                }
            }
        }
        #endregion

        #region Private methods
        #endregion
    }
}
