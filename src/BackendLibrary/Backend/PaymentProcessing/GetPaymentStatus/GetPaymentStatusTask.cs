/*
 * Polls the payment processing server for the outcome of the current payment until it reports a
 * final status or about 100 seconds pass. ExecuteTask records the start time and sends the first
 * status request. GetPaymentResultFromServer handles each reply; while the status is InProgress it
 * sleeps five seconds, resends the same request text and calls itself with the new reply. Success,
 * error and timeout each hide both loading indicators and show a dialog whose delegate navigates
 * onward, and error and timeout also clear the engine's payment model.
 */
using System.Threading;
using System.Threading.Tasks;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;

namespace BackendLibrary.Backend.PaymentProcessing.GetPaymentStatus
{
    public class GetPaymentStatusTask : TasksFolder.Task, IPaymentProcessingTask
    {
        private readonly bool _needToRememberCard;
        private readonly int _paymentId;

        public GetPaymentStatusTask(bool needToRememberCard)
            : base("GetPaymentStatusTask", false)
        {
            _needToRememberCard = needToRememberCard;
            // The payment id is copied when the task is created, so a later change to the model's
            // PaymentId does not redirect this poll.
            _paymentId = LpBackend.Instance.PaymentProcessingModel.PaymentId;
        }

        /// <summary>
        /// Holds the milliseconds at the start of ExecuteTask; the 100-second deadline is measured
        /// from here, not from construction.
        /// </summary>
        private long _startTimestamp;

        public override void ExecuteTask()
        {
            _startTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.Now);

            var request = new GetPaymentStatusRequest
                {
                    ClientLogin = LpBackend.Instance.Model.ClientId,
                    PublicClientId = LpBackend.Instance.Model.PublicId,
                    PaymentId = _paymentId,
                    RememberBankCard = _needToRememberCard
                };
            var requestString = request.Generate();

            Task<string> getPaymentResponseTask =
                    PPServerRequester.SendPostRequest(requestString, "get-payment-status");
            var response = getPaymentResponseTask.Result;
            // The request string is passed along so that every retry resends exactly the same XML.
            GetPaymentResultFromServer(response, requestString);
        }

        private void GetPaymentResultFromServer(string responseString, string requestString)
        {
            // A null responseString, whether from the first POST or a retry, goes straight to the
            // server-error dialog without further polling.
            if (responseString != null)
            {
                var response = new GetPaymentStatusResponse(responseString);
                switch (response.Status)
                {
                    case GetPaymentStatusResponse.GetPaymentResponseStatus.Succeeded:
                        LpBackend.Instance.Analytics.GoogleAnalytics.PAYMENT_PROCESSING_SUCCESSFUL_PAYMENT();
                        LpLogger.LOG_I("Got success result in GetPaymentResultFromServer");
                        LpBackend.Instance.Frontend.HideLoadingIndicator();
                        LpBackend.Instance.Frontend.HidePaymentLoadingIndicator();
                        // Navigation to the main screen is left to the delegate handed to the
                        // dialog rather than done here.
                        ApplicationMessage.CreateOkMessage(MessageLogicType.PaymentIntentStatusSucceeded,
                                                           response.Message,
                                                           delegate { LpBackend.Instance.Frontend.ShowMainScreen(); });
                        break;
                    case GetPaymentStatusResponse.GetPaymentResponseStatus.NotAllowed:
                    case GetPaymentStatusResponse.GetPaymentResponseStatus.Error:
                        LpBackend.Instance.Analytics.GoogleAnalytics.PAYMENT_PROCESSING_ON_ERROR("GetPaymentStatusResponse error: " + response.Status);
                        LpLogger.LOG_W("Got error result in GetPaymentResultFromServer: "+response.Status);
                        LpBackend.Instance.Frontend.HideLoadingIndicator();
                        LpBackend.Instance.Frontend.HidePaymentLoadingIndicator();
                        ApplicationMessage.CreateOkMessage(MessageLogicType.PaymentIntentStatusError,
                                                           response.Message,
                                                           delegate { LpBackend.Instance.Frontend.NavigateBack(); });
                        // Only the Error, NotAllowed and timeout paths clear the model; success
                        // and the null-reply path leave it set.
                        Engine.Instance.PaymentProcessingModel = null;
                        break;
                    case GetPaymentStatusResponse.GetPaymentResponseStatus.InProgress:
                        // Worked example: with instant replies, checks happen at 0, 5, 10 ...
                        // seconds. At the reply seen 100 s after the start, the difference reaches
                        // 100000 and the timeout branch runs, after 20 retries. Slow replies add
                        // their latency to each interval, so fewer retries fit.
                        if (LpDateTime.DateTimeTotalMillis(LpDateTime.Now) - _startTimestamp >= 100000) //Time elapsed more than 100 seconds
                        {
                            LpBackend.Instance.Analytics.GoogleAnalytics.PAYMENT_PROCESSING_ON_ERROR("Got timeout error result in GetPaymentResultFromServer");
                            LpLogger.LOG_W("Got timeout error result in GetPaymentResultFromServer");
                            LpBackend.Instance.Frontend.HideLoadingIndicator();
                            LpBackend.Instance.Frontend.HidePaymentLoadingIndicator();
                            ApplicationMessage.CreateOkMessage(MessageLogicType.PaymentIntentStatusError, I18N.PAYMENT_PROCESS_FAILED_BANK_ERROR, delegate { LpBackend.Instance.Frontend.NavigateBack(); });
                            Engine.Instance.PaymentProcessingModel = null;
                        }
                        else //RETRY
                        {
                            // Thread.Sleep blocks this thread for 5000 ms between polls, and each
                            // retry nests one more recursive call, so stack depth grows with the
                            // number of polls.
                            Thread.Sleep(5000);
                            Task<string> getPaymentResponseTask =
                                PPServerRequester.SendPostRequest(requestString, "get-payment-status");
                            var retryResponseString = getPaymentResponseTask.Result;

                            GetPaymentResultFromServer(retryResponseString, requestString);
                        }
                        break;
                }
            }
            else
            {
                LpBackend.Instance.Frontend.HideLoadingIndicator();
                LpBackend.Instance.Frontend.HidePaymentLoadingIndicator();
                // The generic server-error text is used here because there is no response to read
                // a message from.
                ApplicationMessage.CreateOkMessage(MessageLogicType.PaymentIntentStatusError, I18N.PAYMENT_PROCESS_FAILED_SERVER_ERROR, delegate { LpBackend.Instance.Frontend.NavigateBack(); });
            }
        }
    }
}
