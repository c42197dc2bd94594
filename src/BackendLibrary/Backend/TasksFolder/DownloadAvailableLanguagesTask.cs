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
    using System;
    using i18n = BackendLibrary.Utils.i18n.I18N;

    /// <summary>
    /// Получает с сервера список доступных языков и текст с приглашением выбрать язык для оповещение пользователей.
    /// </summary>
    public class DownloadAvailableLanguagesTask : Task
    {
        /// <summary>
        /// Задача, которая выполняется после успешного завершения данной задачи.
        /// </summary>
        private readonly Action _continuationAction;

        /// <summary>
        /// Получает с сервера список доступных языков и текст с приглашением выбрать язык для оповещение пользователей.
        /// </summary>
        /// <param name="isNecessaryTask">
        /// Флаг, определяющий, является ли данная задача необходимой. При необходимой задаче LoadingScreen не
        /// будет закрыт, пока задача не будет выполнена.
        /// </param>
        /// <param name="continuationAction">
        /// Задача, которая выполняется после успешного завершения данной задачи.
        /// </param>
        public DownloadAvailableLanguagesTask(bool isNecessaryTask = true, Action continuationAction = null)
            : base(nameof(DownloadAvailableLanguagesTask), isNecessaryTask)
        {
            _continuationAction = continuationAction;
        }
        #region Properties
        #endregion

        #region Public methods
        /// <summary>
        /// Same flow as the cities task, but the model is also saved once the new languages are
        /// applied.
        /// </summary>
        public override void ExecuteTask()
        {
            var getLanguagesRequest = new GetLanguagesRequest();
            var getLanguagesRequestString = getLanguagesRequest.GenerateRequestAndCatchExceptions();
            if (string.IsNullOrWhiteSpace(getLanguagesRequestString))
            {
                throw new LpEmptyRequestException();
            }

            int retriesCount = IsNecessaryTask ? 3 : 1;
            string getLanguagesResponseString = ServerRequester.SendPostRequest(getLanguagesRequestString, "get-languages", retriesCount).Result;
            if (string.IsNullOrWhiteSpace(getLanguagesResponseString))
            {
                throw new LpNoResponseException();
            }

            var getLanguagesResponse = new GetLanguagesResponse(getLanguagesResponseString);
            lock (Model.Lock)
            {
                ApplyResponseToModel(getLanguagesResponse);
            }

            // Scheduled after the lock is released. The new list and prompt text are saved even
            // when the user still has to choose a language.
            Engine.ScheduleSaveModelImmediately();

            if (_continuationAction != null)
            {
                _continuationAction();
            }
        }

        /// <summary>
        /// Languages and the prompt text are stored before branching, so both branches work from
        /// the fresh list.
        /// </summary>
        private void ApplyResponseToModel(GetLanguagesResponse response)
        {
            Engine.Instance.Model.Languages = response.Languages;
            Engine.Instance.Model.TextToAskLanguage = response.TextToAskLanguage;
            
            // A SelectedLanguageId of 0 means none is persisted. Any other value is restored and
            // reported through OnSelectedOnSelectLanguageMessage without asking the user.
            if (Engine.Instance.PersistenceFields.SelectedLanguageId != 0)
            {
                Engine.Instance.Model.SelectedLanguageId = Engine.Instance.PersistenceFields.SelectedLanguageId;
                LpBackend.Instance.OnSelectedOnSelectLanguageMessage(Engine.Instance.PersistenceFields.SelectedLanguageId);
            }
            else
            {
                // No persisted language: the user is asked, with ExitApplication as the second
                // action.
                ApplicationMessage.CreateSelectLanguageMessage(
                    response.TextToAskLanguage,
                    response.Languages,
                    i18n.CONTINUE,
                    string.Empty,
                    LpBackend.Instance.Frontend.ExitApplication);
            }
        }
        #endregion

        #region Private methods
        #endregion
    }
}
