/*
 * Wraps the base class's POST and GET calls, which return an untyped object, and turns that object
 * into a result or a typed exception. A string or byte array is the success result. An Exception
 * or an HttpStatusCode means failure. POST reports every failure by throwing, while GET returns
 * null for network failures and throws only for an HTTP status. Only GET records the failing
 * status in the static CurrentStatusCode.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.EngineFolder.Network
{
    public class ServerRequester : AbstractSimpleServerRequester
    {
        /// <summary>
        /// Static and shared by all calls; only the GET path writes it, and only on a status
        /// failure.
        /// </summary>
        public static int CurrentStatusCode { get; set; }

        /// <summary>
        /// When no uri is given, the target comes from the persisted server URL, choosing its
        /// IP-based or host-based POST address according to UseIpAddress.
        /// </summary>
        public static async Task<string> SendPostRequest( string request, string type, int repeatCount = 1, string uri = null )
        {
            if ( string.IsNullOrWhiteSpace( uri ) )
            {
                uri = Engine.Instance
                    .PersistenceFields.UseIpAddress ?
                    Server.GetServerByUrl( Engine.Instance.PersistenceFields.ServerUrl ).IpUrlPost :
                    Server.GetServerByUrl( Engine.Instance.PersistenceFields.ServerUrl ).UrlPost;
            }

            // The request type is added to the path, so uri "base" with type "Sync" posts to
            // "base/Sync".
            object response = await AbstractSimpleServerRequester.SendPostRequest( uri + "/" + type, type, request, "ServerRequester", 50000, 1, true );

            if ( response is string )
            {
                // An HTML page returned for a POST while on WiFi is treated as a captive portal,
                // not as API data.
                if ( IsHtmlDocumentForPOST( ( response as string ).ToLower() ) && LpBackend.Instance.PlatformConfiguration.IsConnectedViaWiFi() )
                {
                    throw new LpWiFiCaptivePortalException( "Html response for POST and connected via WiFi: " + type );
                }

                // A body that does not contain the request type but does contain "error" becomes
                // an ErrorResponse exception. Both checks are case-sensitive.
                if ( !( response as string ).Contains(type) && (response as string).Contains("error"))
                {
                    throw new LpUnexpectedResponseException( new ErrorResponse( response as string ) );
                }

                return response as string;
            }

            // Exceptions that are not WebException skip this block and reach the final
            // LpNoResponseException.
            if ( response is Exception )
            {
                Exception exception = response as Exception;
                if ( exception is WebException )
                {
                    WebException webException = exception as WebException;
                    // Failures are told apart by searching the exception's ToString text, so
                    // changes to runtime messages change which branch runs.
                    if ( webException.ToString().Contains( "System.Net.Sockets.SocketException" ) &&
                         webException.ToString().Contains( "Connection reset by peer" ) )
                    {
                        LpLogger.LOG_W( "Strange cafe wi-fi was found for: " + type + ", status: " + webException.Status, webException);

                        throw new LpNoResponseException();
                    }

                    if ( webException.ToString().Contains( "Error getting response stream (ReadDone2)" ) )
                    {
                        throw new LpNoResponseException();
                    }

                    LpLogger.LOG_W( "WebException was caught for: " + type + ", status: " + webException.Status, webException );
                    throw new LpNoResponseException();
                }
            }

            // An HTTP status result becomes a status exception; unlike GET, it does not set
            // CurrentStatusCode.
            if (response is HttpStatusCode)
            {
                throw new LpErrorResponseStatusException((HttpStatusCode) response);
            }

            throw new LpNoResponseException();

        }

        /// <summary>
        /// Returns the raw bytes on success and null on network failure; it throws only for an HTTP
        /// status result.
        /// </summary>
        public static async Task<byte[]> SendGetRequest( string request, string requestType, string serverUrl, int timeoutMs = 30000 )
        {
            // This calls the base overload, whose parameter order (url, type, request) differs
            // from this method's own.
            object response = await SendGetRequest( serverUrl, requestType, request , "ServerRequester", timeoutMs );

            if ( response is byte[] )
                return response as byte[];

            if ( response is Exception )
            {
                Exception exception = response as Exception;
                if ( exception is WebException )
                {
                    WebException webException = exception as WebException;
                    if ( webException.ToString().Contains( "System.Net.Sockets.SocketException" ) &&
                         webException.ToString().Contains( "Connection reset by peer" ) )
                    {
                        LpLogger.LOG_W( "Strange cafe wi-fi was found for: " + requestType + ", status: " + webException.Status , webException);

                        return null;
                    }

                    if ( webException.ToString().Contains( "Error getting response stream (ReadDone2)" ) )
                    {
                        return null;
                    }

                    LpLogger.LOG_W( "WebException was caught for: " + requestType + ", status: " + webException.Status, webException );
                    return null;
                }
            }

            if ( response is HttpStatusCode )
            {
                CurrentStatusCode = (int)(HttpStatusCode)response;
                throw new LpErrorResponseStatusException( (HttpStatusCode)response );
            }

            // Any other kind of result, including a non-WebException exception, also yields null.
            return null;
        }

    }
}
