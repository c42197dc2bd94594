/*
 * Requests a token from the server and opens the stored URL in the frontend, with the encrypted
 * token appended as a token parameter. The request is posted with one attempt. A blank request or
 * reply throws, so no URL is opened in that case. The constructor flag decides whether the
 * frontend opens the link in a full browser.
 */
namespace BackendLibrary.Backend.TasksFolder
{
    using Backend;
    using Backend.EngineFolder;
    using Backend.EngineFolder.Network;
    using Backend.ModelFolder;
    using Backend.Network.Requests;
    using Backend.Network.Responses;
    using Exceptions;
    using LogFolder;

    /// <summary>
    /// Получает токен с сервера.
    /// </summary>
    public class GetBest2PayTokenTask : Task
    {
        private readonly string _url;
        private bool _openInFullBrowser;

        /// <summary>
        /// Получает токен с сервера.
        /// </summary>
        public GetBest2PayTokenTask(string url, bool openInFullBrowser)
            : base("GetBest2PayTokenTask", false)
        {
            _url = url;
            _openInFullBrowser = openInFullBrowser;
        }

        public override void ExecuteTask()
        {
            var request = new GetBest2PayTokenRequest();
            var requestString = request.GenerateRequestAndCatchExceptions();
            if (string.IsNullOrWhiteSpace(requestString))
            {
                throw new LpEmptyRequestException();
            }
            
            var responseString = ServerRequester.SendPostRequest(requestString, "get-best2pay-token", 1).Result;
            if (string.IsNullOrWhiteSpace(responseString))
            {
                throw new LpNoResponseException();
            }

            var response = new GetBest2PayTokenResponse(responseString);
            lock (Model.Lock)
            {
                ApplyResponseToModel(response);
            }
        }

        private void ApplyResponseToModel(GetBest2PayTokenResponse response)
        {
            // The token from the response is passed through Crypto.GetBest2PayEncryptedToken, so
            // the raw token is never placed in the URL.
            var urlSafeToken = Crypto.GetBest2PayEncryptedToken(response.Token);
            // Appended with '&', so the URL must already carry a query string; for example, a URL
            // ending in '?order=1' becomes '?order=1&token=' followed by the encrypted token.
            LpBackend.Instance.Frontend.OpenUrl(_url + "&token=" + urlSafeToken, _openInFullBrowser);
        }
    }
}
