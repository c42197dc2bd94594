/*
 * Fetches the bills for one card from the server, stores them as Engine.Instance.Billing and opens
 * the bills list screen. The loading indicator is hidden whether or not this succeeds.
 */
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using Engine = BackendLibrary.Backend.EngineFolder.Engine;

namespace BackendLibrary.Backend.TasksFolder
{
    /// <summary>
    /// Загружает счета карты оплаты счетов и показывает их список.
    /// </summary>
    public class GetBillsTask : Task
    {
        private readonly int _cardId;

        /// <summary>
        /// Registered as a non-necessary task.
        /// </summary>
        public GetBillsTask(int cardId)
            : base("GetBillsTask", false)
        {
            _cardId = cardId;
        }

        public override void ExecuteTask()
        {
            try
            {
                var request = new GetBillsRequest(_cardId);
                var requestString = request.GenerateRequestAndCatchExceptions();
                // A blank request string aborts the task before any network call.
                if (string.IsNullOrWhiteSpace(requestString))
                {
                    throw new LpEmptyRequestException();
                }

                // No retry count is passed here, unlike SyncTask, which asks for three attempts
                // when necessary.
                string responseString = ServerRequester.SendPostRequest(requestString, "get-bills").Result;
                if (string.IsNullOrWhiteSpace(responseString))
                {
                    throw new LpNoResponseException();
                }

                Engine.Instance.Billing = new GetBillsResponse(responseString).Billing;
                LpBackend.Instance.Frontend.ShowBillingsListScreen();
            }
            finally
            {
                // This sits in finally so the indicator is hidden even when a throw above skips
                // the bills screen.
                LpBackend.Instance.Frontend.HideLoadingIndicator();
            }
        }
    }
}
