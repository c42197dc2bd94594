/*
 * Submits a new client's phone, name and surname to the external integration server and moves on
 * to SMS authorization when the server accepts. It follows the same sequence as the other
 * registration tasks: generate, post synchronously, map an empty reply to the internet-required
 * message and ERROR to the first-launch failure message, then parse.
 */
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Utils.i18n;

namespace BackendLibrary.Backend.ExternalIntegration.RegisterNewClient
{
    public class RegisterNewClientTask : Task, IExternalRegistrationTask
    {
        /// <summary>
        /// _phone is both sent in the request and handed to the SMS authorization screen, unlike
        /// CheckClientExistenceTask, which shows a separate display form.
        /// </summary>
        private readonly string _phone;
        private readonly string _name;
        private readonly string _surname;

        public RegisterNewClientTask(string phone, string name, string surname)
            : base("RegisterNewClientTask", true)
        {
            _phone = phone;
            _name = name;
            _surname = surname;
        }

        public override void ExecuteTask()
        {
            var request = new RegisterNewClientRequest(_phone, _name, _surname);
            var requestString = request.GenerateRequestAndCatchExceptions();
            if (requestString == null)
            {
                throw new LpNoResponseException();
            }

            var responseTask = EIServerRequester.SendPostRequest(requestString, "register-new-client");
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

            var response = new RegisterNewClientResponse(responseString);
            LpBackend.Instance.Frontend.HideLoadingIndicator();
            if (response.Accepted)
            {
                LpBackend.Instance.Frontend.ShowSmsAuthorizationScreen(_phone);
            }
            else
            {
                // On rejection the server's message text, possibly empty, is shown in the
                // tech-support dialog.
                ApplicationMessage.CreateCallToTechsupportMessage(response.Message);
            }
        }
    }
}
