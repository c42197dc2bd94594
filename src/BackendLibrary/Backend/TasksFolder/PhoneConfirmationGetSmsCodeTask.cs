/*
 * Asks the server to send a confirmation SMS to the given phone number and routes the user
 * according to the reply. Failures in request building and the empty-reply checks throw task
 * exceptions, and none of them is caught here. Like the final confirmation task, this one handles
 * the reply while holding Model.Lock.
 */
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;

namespace BackendLibrary.Backend.TasksFolder
{
    public class PhoneConfirmationGetSmsCodeTask : Task
    {
        private readonly string _phone;

        public PhoneConfirmationGetSmsCodeTask(string phone, bool isNecessaryTask = false)
            : base("PhoneConfirmationGetSmsCodeTask", isNecessaryTask)
        {
            _phone = phone;
        }

        public override void ExecuteTask()
        {
            var request = new PhoneConfirmationSmsCodeRequest(_phone);
            var requestString = request.GenerateRequestAndCatchExceptions();
            if (string.IsNullOrWhiteSpace(requestString))
            {
                throw new LpEmptyRequestException();
            }

            // Reading Result blocks until the reply arrives, so this thread waits on the network.
            var response = ServerRequester.SendPostRequest(requestString, "request-phone-confirmation-sms-code").Result;

            if (string.IsNullOrWhiteSpace(response))
            {
                throw new LpNoResponseException();
            }

            var getCodeResponse = new PhoneConfirmationGetSmsCodeResponse(response);

            ///////////////////////////////
            //Here comes critical section//
            ///////////////////////////////
            lock (Model.Lock)
            {
                ApplyResponseToModel(getCodeResponse);
            }
        }

        private void ApplyResponseToModel(PhoneConfirmationGetSmsCodeResponse response)
        {
            LpBackend.Instance.Frontend.HideLoadingIndicator();
            // Only these three statuses lead anywhere, and any other value changes nothing beyond
            // hiding the loading indicator.
            switch (response.ConfirmationStatus)
            {
                case "accepted":
                    // On "accepted", the frontend moves to the screen where the user enters the
                    // code.
                    LpBackend.Instance.Frontend.ShowPhoneConfirmationEnterCodeScreen();
                    break;
                case "use-techsupport":
                    ApplicationMessage.CreatePhoneConfirmationTechsupportMessage();
                    break;
                // "phone-exists" gets its own message, separate from the tech support path that
                // "use-techsupport" takes.
                case "phone-exists":
                    ApplicationMessage.CreatePhoneConfirmationPhoneExistsMessage();
                    break;
            }
        }
    }
}
