/*
 * Sends the SMS code the user entered to the server's confirm-phone endpoint and acts on the
 * returned status. Failures in request building and the empty-result checks throw the usual task
 * exceptions. Unlike the URL token tasks, nothing is caught here, so these exceptions leave
 * ExecuteTask. The reply is applied while Model.Lock is held, because the accepted case writes to
 * the shared model.
 */
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.CacheFolder;
using BackendLibrary.Utils.i18n;

namespace BackendLibrary.Backend.TasksFolder
{
    public class PhoneConfirmationFinalTask : Task
    {
        private readonly string _code;

        public PhoneConfirmationFinalTask(string code, bool isNecessaryTask = false)
            : base("PhoneConfirmationFinalTask", isNecessaryTask)
        {
            _code = code;
        }

        public override void ExecuteTask()
        {
            var request = new ConfirmPhoneRequest(_code);
            var requestString = request.GenerateRequestAndCatchExceptions();
            if (string.IsNullOrWhiteSpace(requestString))
            {
                throw new LpEmptyRequestException();
            }

            var response = ServerRequester.SendPostRequest(requestString, "confirm-phone").Result;

            if (string.IsNullOrWhiteSpace(response))
            {
                throw new LpNoResponseException();
            }

            var confirmPhoneResponse = new ConfirmPhoneResponse(response);

            ///////////////////////////////
            //Here comes critical section//
            ///////////////////////////////
            lock (Model.Lock)
            {
                ApplyResponseToModel(confirmPhoneResponse);
            }
        }

        private void ApplyResponseToModel(ConfirmPhoneResponse response)
        {
            LpBackend.Instance.Frontend.HideLoadingIndicator();
            // Any status other than the three listed is ignored, apart from the loading indicator
            // already hidden above.
            switch (response.ConfirmationStatus)
            {
                case "accepted":
                    // The phone is marked confirmed and an immediate save is scheduled, so the
                    // cached model is updated before navigation away from the loading screen.
                    Engine.Instance.Model.PhoneConfirmation.IsConfirmed = true;
                    Engine.ScheduleSaveModelImmediately();
                    EngineUtils.NavigateFromLoadingScreen();
                    LpBackend.Instance.Frontend.ShowPopup(I18N.THANKS_PHONE_CONFIRMED);
                    break;
                case "use-techsupport":
                    ApplicationMessage.CreatePhoneConfirmationTechsupportMessage();
                    break;
                case "rejected":
                    // A rejected code only shows the wrong-code message and changes no model
                    // state.
                    ApplicationMessage.WrongPhoneConfirmationSmsCode();
                    break;
            }
        }
    }
}
