/*
 * Sends the phone and the entered SMS code for verification and, on acceptance, hands control to
 * the engine's post-verification task schedule. A transport failure and the ERROR sentinel end
 * with the same dialogs as the other registration tasks. A rejected code shows the wrong-code
 * message.
 */
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Utils.i18n;

namespace BackendLibrary.Backend.ExternalIntegration.SmsVerification
{
    public class SmsVerificationTask : Task, IExternalRegistrationTask
    {
        private readonly string _phone;
        private readonly string _smsCode;

        public SmsVerificationTask(string phone, string smsCode)
            : base("SmsVerificationTask", true)
        {
            _phone = phone;
            _smsCode = smsCode;
        }

        public override void ExecuteTask()
        {
            var request = new SmsVerificationRequest(_phone, _smsCode);
            var requestString = request.GenerateRequestAndCatchExceptions();
            if (string.IsNullOrWhiteSpace(requestString))
            {
                throw new LpEmptyRequestException();
            }

            var responseTask = EIServerRequester.SendPostRequest(requestString, "sms-verification");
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

            // The loading indicator is hidden only on the rejected branch; on acceptance this task
            // leaves it as it is.
            var response = new SmsVerificationResponse(responseString);

            if (response.Accepted)
            {
                // This is a static call on Engine; on success this task does not touch the
                // frontend itself.
                Engine.ScheduleAfterSmsVerificationNecessaryTasks();
            }
            else
            {
                LpBackend.Instance.Frontend.HideLoadingIndicator();
                // The server's Message is not used here; the dialog always shows I18N.WRONG_CODE.
                ApplicationMessage.CreateOkMessage(MessageLogicType.WrongSmsCode, I18N.WRONG_CODE);
            }
        }
    }
}
