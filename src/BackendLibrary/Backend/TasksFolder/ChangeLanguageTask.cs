namespace BackendLibrary.Backend.TasksFolder
{
    using Backend.EngineFolder;
    using Backend.EngineFolder.Network;
    using Backend.ModelFolder;
    using Backend.Network.Requests;
    using Backend.Network.Responses;
    using Backend.Utils.Messages;
    using Exceptions;
    using LogFolder;

    /// <summary>
    /// Меняет язык, отправляя на сервер выбранный пользователем язык.
    /// </summary>
    public class ChangeLanguageTask : Task
    {
        /// <summary>
        /// Меняет язык, отправляя на сервер выбранный пользователем язык.
        /// </summary>
        /// <param name="isNecessaryTask">
        /// Флаг, определяющий, является ли данная задача необходимой. При необходимой задаче LoadingScreen не
        /// будет закрыт, пока задача не будет выполнена.
        /// </param>
        public ChangeLanguageTask(bool isNecessaryTask)
            : base(nameof(ChangeLanguageTask), isNecessaryTask)
        {
        }
        #region Properties
        #endregion

        #region Public methods

        /// <summary>
        /// Sends the chosen language to the server. An empty request or a blank response throws, so
        /// the task is reported as failed.
        /// </summary>
        public override void ExecuteTask()
        {
            var request = new ChangeLanguageRequest();
            var requestString = request.GenerateRequestAndCatchExceptions();
            if (string.IsNullOrWhiteSpace(requestString))
            {
                throw new LpEmptyRequestException();
            }

            // A necessary task gets three attempts because the loading screen waits for it; an
            // optional one gets a single attempt.
            int retriesCount = IsNecessaryTask ? 3 : 1;
            string responseString = ServerRequester.SendPostRequest(requestString, "change-language", retriesCount).Result;
            if (string.IsNullOrWhiteSpace(responseString))
            {
                throw new LpNoResponseException();
            }

            var response = new ChangeLanguageResponse(responseString);
            // Only a non-necessary run calls OnChangeLanguageOnInfoScreen; a necessary run returns
            // without it.
            if (!IsNecessaryTask)
            {
                FailEventsHandler.OnChangeLanguageOnInfoScreen();
            }
        }
        #endregion

        #region Private methods
        #endregion
    }
}
