/*
 * Sends one card payment as a POST to the card gateway's purchase endpoint and turns the HTTP
 * outcome into a string that the caller switches on. Both public entry points forward to
 * DoRequest: one sends a saved card's token, the other sends typed card details and asks for a
 * token back. DoRequest picks the release or test host from the persisted server URL and builds
 * the form body by hand. It maps 200 to the page content, a matching 302 to SuccessString, other
 * statuses to ErrorStatusCode, and failures to null.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.LogFolder;
using RestSharp;

namespace BackendLibrary.Backend.PaymentProcessing
{
    public class B2PServerRequester
    {
        /// <summary>
        /// Pays with a saved card's token; the fields DoRequest uses only for typed card details go
        /// in as empty strings and zeros.
        /// </summary>
        public static async Task<string> DoRequestWith3DSCard(int sector,
                                                              int orderId,
                                                              decimal amount,
                                                              int currency,
                                                              string signature,
                                                              string cvc,
                                                              string token)
        {
            return await DoRequest(true, sector, orderId, amount, currency, signature, cvc, "", "", 0, 0, token);
        }

        /// <summary>
        /// Pays with typed card details; the token stays at its empty default because this body
        /// asks for a new token with get_token=1.
        /// </summary>
        public static async Task<string> DoRequestWithUnknownCard(int sector,
                                                                  int orderId,
                                                                  decimal amount,
                                                                  int currency,
                                                                  string signature,
                                                                  string cvc,
                                                                  string pan,
                                                                  string name,
                                                                  int month,
                                                                  int year)
        {
            return await DoRequest(false, sector, orderId, amount, currency, signature, cvc, pan, name, month, year);
        }

        private const string HostDebug = "https://test.best2pay.net/";
        private const string HostRelease = "https://best2pay.net/";

        /// <summary>
        /// timeoutMs defaults to 90000, i.e. 90 seconds, and is set on both the client and the
        /// request. Callers must handle four outcomes: page content, SuccessString, ErrorStatusCode
        /// or null.
        /// </summary>
        private static async Task<string> DoRequest(bool knownCard,
                                                    int sector,
                                                    int orderId,
                                                    decimal amount,
                                                    int currency,
                                                    string signature,
                                                    string cvc,
                                                    string pan = "",
                                                    string name = "",
                                                    int month = 0,
                                                    int year = 0,
                                                    string token = "", 
                                                    int timeoutMs = 90000)
        {
            // Only a persisted URL that maps to the release server selects HostRelease; every
            // other result of GetServerByUrl goes to HostDebug.
            var hostToUse = Server.GetServerByUrl(Engine.Instance.PersistenceFields.ServerUrl) == Server.RELEASE_SERVER ? HostRelease : HostDebug;

            var baseUrl = hostToUse + "webapi/Purchase";
            var restClient = new RestClient
            {
                BaseUrl = new Uri(baseUrl),
                Timeout = timeoutMs
            };
            restClient.ClearHandlers();
            // Success is read from the 302 response itself and its Location header, which would
            // never be seen if the client followed the redirect.
            restClient.FollowRedirects = false;
            var restRequest = new RestRequest
            {
                Method = Method.POST
            };

            try
            {
                restRequest.Parameters.Clear();
                restRequest.Timeout = timeoutMs;
                restRequest.AddHeader("Content-Type", "application/x-www-form-urlencoded");
                restRequest.AddHeader("Accept", "application/xml,application/xhtml+xml,text/html;q=0.9,text/plain;q=0.8,image/png,*/*;q=0.5");

                string body;

                if (knownCard)
                {
                    body = $"sector={sector}&id={orderId}&action=pay&amount={amount}&currency={currency}&cvc={cvc}&token={token}&signature={signature}";
                }
                else
                {
                    body = $"sector={sector}&id={orderId}&get_token=1&action=pay&amount={amount}&currency={currency}&pan={pan}&name={name}&cvc={cvc}&month={month}&year={year}&signature={signature}";
                }

                restRequest.AddParameter("application/x-www-form-urlencoded", body, ParameterType.RequestBody);

                var result = await AbstractSimpleServerRequester.LpExecuteTaskAsyncMethod(restClient, restRequest);

                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    return result.Content;
                }

                // A 302 counts as success only when its Location names the expected host; any
                // other 302 skips the else below and reaches the final return null.
                if (result.StatusCode == System.Net.HttpStatusCode.Found)
                {
                    var locationHeader = result.Headers.FirstOrDefault(parameter => parameter.Name == "Location");
                    if (locationHeader != null && locationHeader.Value.ToString().Contains("syvetor.com"))
                    {
                        return SuccessString;
                    }
                }
                else
                {
                    // Every status other than 200 and 302 ends here, e.g. both 404 and 500 give
                    // ErrorStatusCode.
                    return ErrorStatusCode;
                }
            }
            catch (Exception ex)
            {
                // Any exception while building or sending the request is logged and reported as
                // null, the same value a 302 to another location gives.
                LpLogger.LOG_E("Cannot connect with b2p", ex);
                return null;
            }

            return null;
        }

        /// <summary>
        /// Sentinels that the payment-intent task compares in a switch; any other non-null return
        /// is treated there as HTML to open.
        /// </summary>
        public const string SuccessString = "SUCCESS";
        public const string ErrorStatusCode = "ERROR_STATUS_CODE";
    }
}
