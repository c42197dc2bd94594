/*
 * Fetches the city list, districts and city prompt text from the server and stores them in the
 * shared model under Model.Lock. It then either restores a city the user chose earlier or asks the
 * user to pick one. ExecuteTask posts the request and throws if the request or the reply is blank,
 * so the model update and the continuation happen only after a real reply. ApplyResponseToModel
 * chooses one of four outcomes: restore the saved city, show the old-style dialog, show the
 * district-based dialog, or fall back to the usual first-launch tasks when the district list is
 * empty.
 */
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
    /// Получает с сервера список доступных городов и текст с приглашением выбрать город для оповещение пользователей.
    /// </summary>
    public class DownloadAvailableCitiesTask : Task
    {
        /// <summary>
        /// Задача, которая выполняется после успешного завершения данной задачи.
        /// </summary>
        private readonly Action _continuationAction;

        /// <summary>
        /// Получает с сервера список доступных городов и текст с приглашением выбрать город для оповещение пользователей.
        /// </summary>
        /// <param name="isNecessaryTask">
        /// Флаг, определяющий, является ли данная задача необходимой. При необходимой задаче LoadingScreen не
        /// будет закрыт, пока задача не будет выполнена.
        /// </param>
        /// <param name="continuationAction">
        /// Задача, которая выполняется после успешного завершения данной задачи.
        /// </param>
        public DownloadAvailableCitiesTask(bool isNecessaryTask = true, Action continuationAction = null)
            : base(nameof(DownloadAvailableCitiesTask), isNecessaryTask)
        {
            // May stay null; ExecuteTask checks for null before calling it.
            _continuationAction = continuationAction;
        }
        #region Properties
        #endregion

        #region Public methods
        public override void ExecuteTask()
        {
            var getCitiesRequest = new GetCitiesRequest();
            var getCitiesRequestString = getCitiesRequest.GenerateRequestAndCatchExceptions();
            if (string.IsNullOrWhiteSpace(getCitiesRequestString))
            {
                throw new LpEmptyRequestException();
            }

            // Necessary tasks keep the loading screen open, so they get three attempts; optional
            // runs get a single attempt.
            int retriesCount = IsNecessaryTask ? 3 : 1;
            string getCitiesResponseString = ServerRequester.SendPostRequest(getCitiesRequestString, "get-cities", retriesCount).Result;
            // A blank reply is raised as an exception, which skips the model update and the
            // continuation action.
            if (string.IsNullOrWhiteSpace(getCitiesResponseString))
            {
                throw new LpNoResponseException();
            }

            var getCitiesResponse = new GetCitiesResponse(getCitiesResponseString);
            // The model is shared with other tasks, so the three fields and the choice that
            // follows are applied under its lock.
            lock (Model.Lock)
            {
                ApplyResponseToModel(getCitiesResponse);
            }

            // Runs outside the lock after ApplyResponseToModel returns, including when that method
            // took the early fallback return.
            if (_continuationAction != null)
            {
                _continuationAction();
            }
        }

        private void ApplyResponseToModel(GetCitiesResponse response)
        {
            Engine.Instance.Model.TextToAskCity = response.TextToAskCity;
            Engine.Instance.Model.Cities = response.Cities;
            Engine.Instance.Model.Districts = response.Districts;

            // With the district-based mode (IsOldMulticityFeature false), an empty district list
            // cannot feed the selection dialog. The error is logged, the usual first-launch tasks
            // are scheduled, and no city is restored or asked for. In the old mode an empty
            // district list is ignored.
            if (Engine.Instance.Model.Districts.Count == 0 && !Engine.Instance.IsOldMulticityFeature)
            {
                LpLogger.LOG_E("Multicity enabled, but districts list is empty. Continue loading like multicity is turned off.", null, null);
                Engine.ScheduleFirstLaunchNecessaryTasks();
                return;
            }

            // Zero means no city was saved. A non-zero id is copied into the model and reported
            // through OnSelectedOnSelectCityMessage, just as a dialog choice would be, so no
            // prompt is shown.
            if (Engine.Instance.PersistenceFields.SelectedCityId != 0)
            {
                Engine.Instance.Model.SelectedCityId = Engine.Instance.PersistenceFields.SelectedCityId;
                LpBackend.Instance.OnSelectedOnSelectCityMessage(Engine.Instance.PersistenceFields.SelectedCityId);
            }
            else
            {
                // Both dialogs show the server prompt text and get the frontend's ExitApplication
                // callback. The old variant lists cities with a CONTINUE label; the new one lists
                // districts.
                if (Engine.Instance.IsOldMulticityFeature)
                {
                    ApplicationMessage.CreateOldSelectCityMessage(
                        response.TextToAskCity,
                        response.Cities,
                        i18n.CONTINUE,
                        string.Empty,
                        LpBackend.Instance.Frontend.ExitApplication);
                }
                else
                {
                    ApplicationMessage.CreateSelectCityMessage(response.TextToAskCity, response.Districts, 
                        string.Empty, LpBackend.Instance.Frontend.ExitApplication, true); 
                }
                
            }
        }
        #endregion

        #region Private methods
        #endregion
    }
}
