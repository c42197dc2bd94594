/*
 * Fetches a personal URL token of the given type from the server, inserts it into a
 * caller-supplied URL template and opens the result. The request follows the same sequence as the
 * other token tasks: send, check for empty results, then parse. Every exception in ExecuteTask is
 * caught and turned into a "function unavailable" message after the loading indicator is hidden,
 * and this includes template formatting errors.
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
    public class OpenUrlWithTokenTask : Task
    {
        private bool _openInFullBrowser;
        private string _tokenType;
        /// <summary>
        /// This is a composite format string, and the token goes into its {0} placeholder.
        /// </summary>
        private string _url;

        public OpenUrlWithTokenTask(string tokenType, string url, bool openInFullBrowser = false)
            : base("OpenUrlWithTokenTask", false)
        {
            _tokenType = tokenType;
            _url = url;
            _openInFullBrowser = openInFullBrowser;
        }

        public override void ExecuteTask()
        {
            try
            {
                var request = new GetPersonalUrlTokenRequest(_tokenType);
                var requestString = request.GenerateRequestAndCatchExceptions();
                if (string.IsNullOrWhiteSpace(requestString))
                {
                    throw new LpEmptyRequestException();
                }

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

            // With the template "page?t={0}" and the token "abc", the result is "page?t=abc". A
            // template that uses a higher placeholder such as {1} throws FormatException, which
            // the catch in ExecuteTask handles.
            var urlWithToken = string.Format(_url, response.Token);
            // The URL is opened through LpBackend.Instance.OpenUrl, and the stored flag chooses
            // between the full browser and the in-app view.
            LpBackend.Instance.OpenUrl(urlWithToken, _openInFullBrowser);
        }

        public void DefaultFailContinuationAction()
        {
            LpBackend.Instance.Frontend.HideLoadingIndicator();

            ApplicationMessage.CreateOkMessage(MessageLogicType.SorryFunctionUnvailable,
                I18N.SORRY_FUNCTION_UNVAILABLE);
        }
    }
}
