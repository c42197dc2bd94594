/*
 * Runs the phone lookup step of external registration. It builds a CheckClientExistenceRequest,
 * posts it synchronously through EIServerRequester and routes the user by the outcome. An empty
 * reply is treated as no connectivity and the ERROR sentinel as a failed first launch. A parsed
 * reply chooses between the SMS authorization screen, a phone-not-found message and the
 * registration form, and the loading indicator is hidden before each of these.
 */
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;

namespace BackendLibrary.Backend.ExternalIntegration.CheckClientExistence
{
    public class CheckClientExistenceTask : Task, IExternalRegistrationTask
    {
        /// <summary>
        /// _phone is what goes to the server; _phoneToShow is only passed to screens and messages.
        /// </summary>
        private readonly string _phone;
        private readonly string _phoneToShow;
        /// <summary>
        /// Read only when the phone is not found: true, the default, shows a not-found message,
        /// while false opens the registration form instead.
        /// </summary>
        private readonly bool _checkboxIsChecked;

        public CheckClientExistenceTask(string phone, string phoneToShow, bool checkboxIsChecked = true) : base("CheckClientExistenceTask", true)
        {
            _phone = phone;
            _phoneToShow = phoneToShow;
            _checkboxIsChecked = checkboxIsChecked;
        }

        public override void ExecuteTask()
        {
            var request = new CheckClientExistenceRequest(_phone);
            var requestString = request.GenerateRequestAndCatchExceptions();
            // A null request string stops the task with LpNoResponseException before any network
            // call.
            if (requestString == null)
            {
                throw new LpNoResponseException();
            }

            var responseTask = EIServerRequester.SendPostRequest(requestString, "check-client-existence");
            // .Result blocks this thread until the POST completes; a faulted request rethrows here
            // wrapped in AggregateException.
            var responseString = responseTask.Result;

            if (string.IsNullOrWhiteSpace(responseString))
            {
                LpBackend.Instance.Frontend.HideLoadingIndicator();
                ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue, I18N.INET_REQUIRED_TO_CONTINUE);
                return;
            }

            if (responseString == EIServerRequester.ERROR)
            {
                LpBackend.Instance.Frontend.HideLoadingIndicator();
                ApplicationMessage.CreateFirstLaunchFailedUpMessage();
                return;
            }

            var response = new CheckClientExistenceResponse(responseString);
            LpBackend.Instance.Frontend.HideLoadingIndicator();

            if (response.Found)
            {
                LpBackend.Instance.Frontend.ShowSmsAuthorizationScreen(_phoneToShow);
            }
            else
            {
                if (_checkboxIsChecked)
                {
                    ApplicationMessage.CreateExternalRegistrationPhoneNotFoundMessage(_phoneToShow);
                }
                else
                {
                    LpBackend.Instance.Frontend.ShowExternalRegistrationFormScreen(_phoneToShow);                   
                }
            }
        }
    }
}
