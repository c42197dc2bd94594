/*
 * Downloads the user-facing texts from the server, caches them locally, records their version in
 * the model and makes them the active text source for I18N. Necessary runs get three attempts and
 * optional runs one. A blank request or reply throws before anything is changed. The model update
 * and the save scheduling happen together under Model.Lock.
 */
namespace BackendLibrary.Backend.TasksFolder
{
    using Backend.EngineFolder;
    using Backend.EngineFolder.Network;
    using Backend.ModelFolder;
    using Backend.Network.Requests;
    using Backend.Network.Responses;
    using CacheFolder;
    using Exceptions;
    using LogFolder;
    using System;
    using TextsFolder;
    using BackendLibrary.Utils.i18n;

    /// <summary>
    /// Получает текстовые сообщения, которые видит пользователь.
    /// </summary>
    public class GetI18NTask : Task
    {
        /// <summary>
        /// Получает текстовые сообщения, которые видит пользователь.
        /// </summary>
        /// <param name="isNecessaryTask">
        /// Флаг, определяющий, является ли данная задача необходимой. При необходимой задаче LoadingScreen не
        /// будет закрыт, пока задача не будет выполнена.
        /// </param>
        public GetI18NTask(bool isNecessaryTask = false)
            : base(nameof(GetI18NTask), isNecessaryTask)
        {
        }
        #region Properties
        #endregion

        #region Public methods
        public override void ExecuteTask()
        {
            var request = new GetI18NRequest();
            var requestString = request.GenerateRequestAndCatchExceptions();
            if (string.IsNullOrWhiteSpace(requestString))
            {
                throw new LpEmptyRequestException();
            }

            int retriesCount = IsNecessaryTask ? 3 : 1;
            string responseString = ServerRequester.SendPostRequest(requestString, "get-i18n", retriesCount).Result;
            if (string.IsNullOrWhiteSpace(responseString))
            {
                throw new LpNoResponseException();
            }

            var response = new GetI18NResponse(responseString);
            lock (Model.Lock)
            {
                ApplyResponseToModel(response);
                Engine.ScheduleSaveModelImmediately();
            }
        }

        private void ApplyResponseToModel(GetI18NResponse response)
        {
            // The texts are cached first and their version is then stored in the model;
            // LoadI18NTask later reads the cache by that model version. For example, texts saved
            // here as version 12 are what a later load with version 12 finds.
            ServerTexts serverTexts = response.ServerTexts;
            TextsCache.SaveTexts(serverTexts);

            Engine.Instance.Model.TextsVersion = serverTexts.Version;
            // Switching the text source here means the running application uses the new texts
            // straight away, without waiting for a restart.
            I18N.SetTextSource(serverTexts);
        }
        #endregion

        #region Private methods
        #endregion
    }
}
