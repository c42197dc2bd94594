/*
 * Registers this client with the server and fills the shared model with the identity and settings
 * the server returns. ExecuteTask builds and sends the request and applies the reply while holding
 * Model.Lock. A rejected registration goes to the fail handler, and an accepted one without a
 * client id or public id aborts the necessary task. On success, the language and city choices are
 * merged with the persisted ones and the identity is cached. The next first-launch step is then
 * scheduled.
 */
using System.Linq;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.CacheFolder;
using BackendLibrary.LogFolder;
using Xamarin;

namespace BackendLibrary.Backend.TasksFolder
{
    public class RegisterTask : Task
    {
        public RegisterTask()
            : base("RegisterTask", true)
        {
        }

        public override void ExecuteTask()
        {
            var request = new RegisterRequest();
            var requestString = request.GenerateRequestAndCatchExceptions();
            if (string.IsNullOrWhiteSpace(requestString))
            {
                throw new LpEmptyRequestException();
            }

            // A task flagged as necessary, as this constructor requests, gets three send attempts,
            // and any other task gets one.
            int retriesCount = IsNecessaryTask ? 3 : 1;
            var response = ServerRequester.SendPostRequest(requestString, "register", retriesCount).Result;

            if (string.IsNullOrWhiteSpace(response))
            {
                throw new LpNoResponseException();
            }

            var registerResponse = new RegisterResponse(response);

            ///////////////////////////////
            //Here comes critical section//
            ///////////////////////////////
            lock (Model.Lock)
            {
                ApplyResponseToModel(registerResponse);
            }
        }

        private void ApplyResponseToModel(RegisterResponse response)
        {
            // A rejection is logged and passed to FailEventsHandler with the server's reason, and
            // no model field is changed.
            if (!response.Accepted)
            {
                LpLogger.LOG_W("Server rejected registration.");
                FailEventsHandler.OnRegistrationRejected(response.RejectedReason);
                return;
            }
            if (string.IsNullOrEmpty(response.ClientId))
            {
                throw new LpNecessaryTaskFailedException("Client id from register response is null");
            }
            // A missing client id or a public id of 0 stops the task before any model field is
            // written.
            if (response.PublicId == 0)
            {
                throw new LpNecessaryTaskFailedException("Public id from register response is 0");
            }

            // This is the client clock minus the server clock, in milliseconds: a local value of
            // 1,000,500 against a server value of 1,000,000 stores 500.
            Engine.Instance.Model.TimeDiffClientServer = LpDateTime.DateTimeTotalMillis(LpDateTime.Now) -
                                                         response.CurrentServerTimestamp;

            Engine.Instance.Model.ClientId = response.ClientId;
            Engine.Instance.Model.PublicId = response.PublicId;
            Engine.Instance.Model.IsFirstLaunchFromServer = response.FirstInstall;
            Engine.Instance.Model.FirstInstallTimestamp = response.FirstInstallTimestamp;
            // Errors from Insights setup or identification are swallowed, so analytics problems
            // cannot fail the registration.
            try
            {
                LpLogger.InitXamarinInsights();
                Insights.Identify(Engine.Instance.Model.PublicId.ToString(), "name",
                    Engine.Instance.Model.PublicId.ToString());
            }
            catch
            {
            }

            //Language data.
            Engine.Instance.Model.MultiLanguage = response.MultiLanguage;
            // Zero means no language was chosen before, so the server's choice is taken and
            // persisted. Otherwise the persisted choice overrides the server's.
            if (Engine.Instance.PersistenceFields.SelectedLanguageId == 0)
            {
                Engine.Instance.Model.SelectedLanguageId = response.SelectedLanguageId;
                Engine.Instance.PersistenceFields.SelectedLanguageId = response.SelectedLanguageId;
            }
            else
            {
                Engine.Instance.Model.SelectedLanguageId = Engine.Instance.PersistenceFields.SelectedLanguageId;
            }

            //City data.
            Engine.Instance.Model.MultiCity = response.MultiCity;
            // The same rule applies to the city: a persisted non-zero city id wins over the
            // server's suggestion.
            if (Engine.Instance.PersistenceFields.SelectedCityId == 0)
            {
                Engine.Instance.Model.SelectedCityId = response.SelectedCityId;
                Engine.Instance.PersistenceFields.SelectedCityId = response.SelectedCityId;
            }
            else
            {
                Engine.Instance.Model.SelectedCityId = Engine.Instance.PersistenceFields.SelectedCityId;
            }

            // The client id and persistence fields are written before any follow-up task is
            // scheduled.
            ModelCache.SaveClientId();
            PersistenceCache.SavePersistenceFields();

            // Exactly one next step is scheduled: the language list if a language must be asked
            // for, otherwise the city list, otherwise the remaining first-launch tasks.
            if (Engine.Instance.Model.ShouldAskLanguage())
            {
                Engine.ScheduleDownloadAvailableLanguagesTaskFirstLaunch();
            }
            else if (Engine.Instance.Model.ShouldAskCity())
            {
                Engine.ScheduleDownloadAvailableCitiesTaskFirstLaunch();
            }
            else
            {
                Engine.ScheduleFirstLaunchNecessaryTasks();
            }
        }
    }
}
