/*
 * Sends HTTP requests with RestSharp and reports each outcome as a plain object instead of
 * throwing, so callers branch on the object's runtime type. DoRequestAndGetResponse makes one
 * attempt. It checks that Wi-Fi or cellular is on, builds the client and request, and encrypts a
 * POST body if asked. It then turns the reply into an exception, a non-OK status code or the body.
 * SendPostRequest retries it and returns failures, while SendGetRequest tries once and throws
 * them; both set Engine.NetworkState to normal connection on success. The other static helpers
 * check reply bytes and text, and wrap RestSharp's callback API in a task.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.IO;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.LogFolder;
using RestSharp;

namespace BackendLibrary.Backend.EngineFolder
{
    public abstract class AbstractSimpleServerRequester
    {
        /// <summary>
        /// The result is one of four kinds: an Exception, an HttpStatusCode for any reply other
        /// than 200, the decrypted or textual body for POST, or the raw (possibly gunzipped) bytes
        /// for GET.
        /// </summary>
        internal static async Task<object> DoRequestAndGetResponse(string uri, Method httpMethod, string request,
            int timeoutMs, string serverName, bool needToEncryptRequest = true)
        {
            try
            {
                var enabledCellular = LpBackend.Instance.PlatformConfiguration.IsCellularDataEnabled();
                var enabledWiFi = LpBackend.Instance.PlatformConfiguration.IsWiFiEnabled();
                // The request is refused only when both radios report off; either one being on is
                // enough to continue.
                if (!enabledWiFi && !enabledCellular)
                {
                    // Returned rather than thrown, like every other failure here, so it reaches
                    // the caller's type checks.
                    return new LpNetworkTurnedOffException("Cant do request because of no connection, server: " + serverName);
                }
                var restClient = new RestClient
                {
                    BaseUrl = new Uri(uri),
                    Timeout = timeoutMs
                };
                // Removes RestSharp's deserializers; only RawBytes and Content are read below, so
                // none are needed.
                restClient.ClearHandlers();
                restClient.FollowRedirects = true;

                var restRequest = new RestRequest {Method = httpMethod};
                restRequest.AddHeader("Accept-Encoding", "gzip");
                restRequest.Timeout = timeoutMs;
                // Only POST carries a body; for GET the request argument is ignored and its text
                // is expected to already be in the URI.
                if (httpMethod == Method.POST)
                {
                    if (needToEncryptRequest)
                    {
                        var encryptRequestAsString = Crypto.Encrypt(request);
                        restRequest.AddParameter("application/octet-stream", encryptRequestAsString, ParameterType.RequestBody);
                        restRequest.AddHeader("Content-Type", "gzip");
                    }
                    else
                    {
                        restRequest.AddParameter("application/xml", request, ParameterType.RequestBody);
                        restRequest.AddHeader("Content-Type", "application/xml");
                    }
                }
                try
                {
                    // If the awaited task faults with ErrorException, the exception propagates to
                    // the outer catch, which logs it and returns it.
                    var response = await LpExecuteTaskAsyncMethod(restClient, restRequest);
                    if (response.ErrorException != null)
                    {
                        return response.ErrorException;
                    }
                    // Anything but 200 counts as failure, so even 204 No Content comes back as a
                    // status code, not a body.
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        LpLogger.LOG_W("Error status code from external server: " + serverName + " " +
                                       response.StatusCode);
                        return response.StatusCode;
                    }

                    var rawBytes = response.RawBytes;
                    // Decompression is applied before both decryption and the GET byte result.
                    if (Gzip.IsGzipped(rawBytes))
                    {
                        rawBytes = Gzip.Decompress(rawBytes);
                    }
                    if (httpMethod == Method.POST)
                    {
                        if (needToEncryptRequest)
                        {
                            return Crypto.Decrypt(rawBytes);
                        }
                        // Unencrypted POST returns RestSharp's decoded Content text, not the
                        // rawBytes decompressed just above.
                        return response.Content;
                    }
                    return rawBytes;
                }
                catch (AggregateException ex)
                {
                    // Rethrowing the inner exception sends it to the outer catch, so the caller
                    // gets the underlying error rather than the wrapper.
                    throw ex.InnerException;
                }
            }
            catch (Exception ex)
            {
                LpLogger.LOG_E("Unknown network error from server: " + serverName, ex);
                return ex;
            }
        }

        internal static async Task<object> SendPostRequest(string serverUrl, string requestType, string request,
            string serverName, int timeoutMs = 50000, int repeatCount = 1, bool useEncryption = true)
        {
            // Tries up to repeatCount times with no delay between attempts. With repeatCount 3,
            // failures on attempts 0 and 1 are dropped and only the third failure is reported.
            // With repeatCount 0 or less the loop never runs and null is returned.
            for (int i = 0; i < repeatCount; i++)
            {
                var response =
                    await DoRequestAndGetResponse(serverUrl, Method.POST, request, timeoutMs, serverName, useEncryption);
                // Success is recognised only by a string result, so a non-string body also counts
                // as a failed attempt.
                var stringResponse = response as string;
                if (stringResponse != null)
                {
                    Engine.NetworkState = Network.NetworkState.NormalConnection;
                    return stringResponse;
                }
                if (i < repeatCount - 1)
                {
                    continue;
                }
                if (response is Exception)
                {
                    return response as Exception;
                }
                if (response is HttpStatusCode)
                {
                    // Status failures on "log" requests are logged as warnings; all other request
                    // types are logged as errors.
                    if (requestType == "log")
                    {
                        LpLogger.LOG_W("Error HttpStatusCode from server: " + serverName + " on request with type: " +
                                       requestType + ". Code: " + (HttpStatusCode) response);
                    }
                    else
                    {
                        LpLogger.LOG_E("Error HttpStatusCode from server: " + serverName + " on request with type: " +
                                       requestType + ". Code: " + (HttpStatusCode) response);
                    }
                    return (HttpStatusCode)response;
                }
            }
            // Reached when repeatCount is not positive, or when the last result is neither a
            // string, an Exception nor an HttpStatusCode.
            return null;
        }

        public static async Task<object> SendGetRequest(string serverUrl, string requestType, string request,
            string serverName, int timeoutMs = 30000)
        {
            // The URL is plain concatenation of serverUrl and request; this code does no escaping
            // or separator handling.
            var response =
                    await DoRequestAndGetResponse(serverUrl + request, Method.GET, null, timeoutMs, serverName);
            var bytesResponse = response as byte[];
            if (bytesResponse != null)
            {
                Engine.NetworkState = Network.NetworkState.NormalConnection;
                return bytesResponse;
            }
            if (response is Exception)
            {
                // Unlike SendPostRequest, failures here are thrown, so callers must catch rather
                // than test the result type.
                throw response as Exception;
            }
            if (response is HttpStatusCode)
            {
                if (requestType == "log")
                {
                    LpLogger.LOG_W("Error HttpStatusCode from server: " + serverName + " on request with type: " +
                                   requestType + ". Code: " + (HttpStatusCode) response);
                }
                else
                {
                    LpLogger.LOG_E("Error HttpStatusCode from server: " + serverName + " on request with type: " +
                                   requestType + ". Code: " + (HttpStatusCode) response);
                }
                return (HttpStatusCode)response;
            }
            return null;
        }

        public static async Task<object> SendGetForOtherSite(string url, string serverName, int timeoutMs = 30000)
        {
            // An empty request makes the URL be used unchanged. The type is not "log", so status
            // failures are logged as errors.
            return await SendGetRequest(url, "ping-other-site", "",
                serverName, timeoutMs);
        }

        /// <summary>
        /// Copies the reader in 4096-byte chunks until Read returns 0. An empty stream gives an
        /// empty array, and the reader is not disposed.
        /// </summary>
        public static byte[] ReadAllBytes(BinaryReader reader)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                byte[] buffer = new byte[4096];
                int read;
                while ((read = reader.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }

                return ms.ToArray();
            }
        }

        public static bool IsHtmlDocumentForPOST(string response)
        {
            const string responseStart = "<response";
            // True only when the text does not start with "<response" yet contains lowercase
            // "html" anywhere. Contains is case-sensitive, so "HTML" alone does not match. Null
            // input throws.
            return !response.StartsWith(responseStart) && response.Contains("html");
        }

        public static bool IsHtmlDocumentForSmartPing(string response)
        {
            return response.Contains("html");
        }

        /// <summary>
        /// Looks only at the first two bytes, so a truncated file with a valid header still passes.
        /// </summary>
        public static bool ImageBytesCorrect(byte[] bytes)
        {
            if (bytes == null || bytes.Length < 2)
            {
                return false;
            }
            // PNG: 89 50
            if (bytes[0] == 137 && bytes[1] == 80)
            {
                return true;
            }
            // JPEG: FF D8
            if (bytes[0] == 255 && bytes[1] == 216)
            {
                return true;
            }
            // The two values are joined with no separator; for example, bytes 71 and 73 are logged
            // as "(bytes: 7173)".
            string error = "(bytes: " + bytes[0] + bytes[1] + ")";
            LpLogger.LOG_W("Following bytes are not from image (png or jpg): " + error);
            return false;
        }

        /// <summary>
        /// Adapts RestSharp's callback-based ExecuteAsync to a task. A null client throws
        /// synchronously, before any task exists.
        /// </summary>
        public static Task<IRestResponse> LpExecuteTaskAsyncMethod(RestClient client, RestRequest request)
        {
            if (client == null)
            {
                throw new NullReferenceException();
            }

            // TrySet calls are used, so a second callback invocation cannot throw for an already
            // completed task.
            var tcs = new TaskCompletionSource<IRestResponse>();
            client.ExecuteAsync(request, response =>
            {
                try
                {
                    if (response.ErrorException != null)
                    {
                        tcs.TrySetException(response.ErrorException);
                    }
                    else
                    {
                        tcs.TrySetResult(response);
                    }
                }
                catch (Exception ex)
                {
                    LpLogger.LOG_E("Some strange exception in ExecuteTaskAsync of WebClient", ex);
                }
            });
            return tcs.Task;
        }
    }
}
