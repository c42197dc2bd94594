/*
 * Asks the server for a personal URL token of type "client-account" and opens the URL from the
 * reply in the frontend, not in a full browser. Every exception along the way is swallowed and
 * replaced by the fallback of hiding the loading indicator and showing the built-in tech support
 * screen. This includes the empty-request and empty-reply exceptions and any error while parsing
 * or opening.
 */
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Utils.i18n;

namespace BackendLibrary.Backend.TasksFolder
{
    public class OpenOnlineTechsupportTask : Task
    {
        public OpenOnlineTechsupportTask()
            : base("OpenOnlineTechsupportTask", false)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                var request = new GetPersonalUrlTokenRequest("client-account");
                var requestString = request.GenerateRequestAndCatchExceptions();
                if (string.IsNullOrWhiteSpace(requestString))
                {
                    throw new LpEmptyRequestException();
                }

                // Reading Result blocks this thread until the network reply arrives, and a faulted
                // send throws here into the catch below.
                var response = ServerRequester.SendPostRequest(requestString, "get-personal-url-token").Result;

                if (string.IsNullOrWhiteSpace(response))
                {
                    throw new LpNoResponseException();
                }

                var tokenResponse = new GetPersonalUrlTokenResponse(response);

                ApplyResponse(tokenResponse);
            }
            catch
            {
                DefaultFailContinuationAction();
            }
        }

        private void ApplyResponse(GetPersonalUrlTokenResponse response)
        {
            LpBackend.Instance.Frontend.HideLoadingIndicator();
            // The reply's Url is opened directly, and the token field is not used here, unlike in
            // OpenUrlWithTokenTask.
            LpBackend.Instance.Frontend.OpenUrl(response.Url, false);
        }

        /// <summary>
        /// This method is public, so callers can reuse the same fallback of hiding the indicator
        /// and showing the support screen.
        /// </summary>
        public void DefaultFailContinuationAction()
        {
            LpBackend.Instance.Frontend.HideLoadingIndicator();
            LpBackend.Instance.Frontend.ShowTechsupportScreen();
        }
    }
}
