/*
 * Asks the external integration server to send another SMS code to the phone and restarts the
 * frontend's SMS countdown when the server agrees. A transport failure maps to the
 * internet-required message and an ERROR reply to the first-launch failure message. A refused
 * request opens the tech-support dialog with the server's text.
 */
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Utils.i18n;

namespace BackendLibrary.Backend.ExternalIntegration.SmsCodeRequest
{
    public class SmsCodeRequestTask : Task, IExternalRegistrationTask
    {
        private readonly string _phone;

        public SmsCodeRequestTask(string phone)
            : base("SmsCodeRequestTask", true)
        {
            _phone = phone;
        }

        public override void ExecuteTask()
        {
            var request = new SmsCodeRequestRequest(_phone);
            var requestString = request.GenerateRequestAndCatchExceptions();
            // Here an empty or whitespace request string, not just null, aborts with
            // LpEmptyRequestException before posting.
            if (string.IsNullOrWhiteSpace(requestString))
            {
                throw new LpEmptyRequestException();
            }
            
            var responseTask = EIServerRequester.SendPostRequest(requestString, "sms-code-request");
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

            var response = new SmsCodeRequestResponse(responseString);
            // The indicator is hidden before branching, so both the timer restart and the error
            // dialog appear without it.
            LpBackend.Instance.Frontend.HideLoadingIndicator();
            if (response.Result)
            {
                LpBackend.Instance.Frontend.RestartSmsAuthorizationTimer();
            }
            else
            {
                ApplicationMessage.CreateCallToTechsupportMessage(response.Message);
            }
        }
    }
}
