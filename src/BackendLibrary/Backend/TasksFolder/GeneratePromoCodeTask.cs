/*
 * Asks the server for a new invite-friend promo code, stores the code and its expiry in the shared
 * model, and schedules a model save. The request is posted with a single attempt. A blank request
 * or reply is raised as an exception. The finally block hides the frontend loading indicator
 * whether the task succeeds or fails.
 */
namespace BackendLibrary.Backend.TasksFolder
{
    using Backend.EngineFolder;
    using Backend.EngineFolder.Network;
    using Backend.ModelFolder;
    using Backend.ModelFolder.Internal;
    using Backend.Network.Requests;
    using Backend.Network.Responses;
    using Exceptions;
    using LogFolder;

    /// <summary>
    /// Генерирует промо-код для приглашения других пользователей.
    /// </summary>
    public class GeneratePromoCodeTask : Task
    {
        /// <summary>
        /// Генерирует промо-код для приглашения других пользователей.
        /// </summary>
        public GeneratePromoCodeTask()
            : base(nameof(GeneratePromoCodeTask), false)
        {
        }
        #region Properties
        #endregion

        #region Public methods
        public override void ExecuteTask()
        {
            try
            {
                var request = new GenerateInviteFriendPromoCodeRequest();
                var requestString = request.GenerateRequestAndCatchExceptions();
                if (string.IsNullOrWhiteSpace(requestString))
                {
                    throw new LpEmptyRequestException();
                }

                // One attempt only, so a network failure surfaces at once instead of being
                // retried.
                const int retriesCount = 1;
                var responseString = ServerRequester
                    .SendPostRequest(
                        requestString, 
                        "generate-invite-friend-promo-code", 
                        retriesCount).Result;
                if (string.IsNullOrWhiteSpace(responseString))
                {
                    throw new LpNoResponseException();
                }

                var response = new GenerateInviteFriendPromoCodeResponse(responseString);
                lock (Model.Lock)
                {
                    // The model change and the save scheduling happen together under the same
                    // lock.
                    ApplyResponseToModel(response);
                    Engine.ScheduleSaveModelImmediately();
                }
            }
            finally
            {
                // Also runs when an exception was thrown; the indicator is hidden and the
                // exception still propagates, because there is no catch block.
                LpBackend.Instance.Frontend.HideLoadingIndicator();
            }
        }

        private void ApplyResponseToModel(GenerateInviteFriendPromoCodeResponse response)
        {
            // Replaces any earlier code with a new InviteFriendPromoCode built from the response
            // code and its expiration timestamp.
            Engine.Instance.Model.InviteFriendPromoCode = new InviteFriendPromoCode(response.Code, response.ExpirationTimestamp);
        }
        #endregion

        #region Private methods
        #endregion
    }
}
