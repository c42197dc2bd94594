/*
 * Describes a backend server by four endpoint URLs, a GET and a POST address each in host-name and
 * IP form, and maps a URL back to a server. The fixed servers are built once as static fields. A
 * shared static CustomServer holds the last server built from the host-name or IP prefix pair. It
 * is replaced each time a new URL with one of those prefixes arrives.
 */
namespace BackendLibrary.Backend.ModelFolder
{
    public sealed class Server
    {
        public string UrlGet;
        public string IpUrlGet;
        public string UrlPost;
        public string IpUrlPost;

        /// <summary>
        /// Host-name and IP prefixes of one machine; a URL starting with either is rewritten into
        /// the other to build a custom server.
        /// </summary>
        public static string IXVAREX_URL = "http://alpha.example:";
        public static string IXVAREX_IP = "http://203.0.113.10:";

        public static Server CustomServer;

        public static readonly Server TEST_SERVER = new Server("http://test.example/IPLPhoneServerTest", "http://test.example/IPLPhoneServerTest");
        public static readonly Server RELEASE_SERVER = new Server("http://release.example/IPLPhoneServer", "http://203.0.113.20/IPLPhoneServer");
        public static readonly Server ALPHA_TEST_SERVER = new Server("http://alpha.example:8085/ClientTestSystem", "http://203.0.113.10:8085/ClientTestSystem");
        public static readonly Server AUTOTEST_SERVER = new Server("http://alpha.example:8193/IPLPhoneServer", "http://alpha.example:8193/IPLPhoneServer");
        public static readonly Server DEVELOPMENT_SERVER = new Server("http://atest.example/IPLPhoneServer", "http://atest.example/IPLPhoneServer");

        /// <summary>
        /// Checks the fixed servers in order, then the current CustomServer, matching only the GET
        /// URLs. A URL with one of the prefixes replaces CustomServer; anything else returns null.
        /// A null url fails every equality check and throws at StartsWith.
        /// </summary>
        public static Server GetServerByUrl(string url)
        {
            if (url == RELEASE_SERVER.UrlGet || url == RELEASE_SERVER.IpUrlGet)
            {
                return RELEASE_SERVER;
            }
            if (url == TEST_SERVER.UrlGet || url == TEST_SERVER.IpUrlGet)
            {
                return TEST_SERVER;
            }
            if (url == ALPHA_TEST_SERVER.UrlGet || url == ALPHA_TEST_SERVER.IpUrlGet)
            {
                return ALPHA_TEST_SERVER;
            }
            if (url == AUTOTEST_SERVER.UrlGet || url == AUTOTEST_SERVER.IpUrlGet)
            {
                return AUTOTEST_SERVER;
            }
            if (url == DEVELOPMENT_SERVER.UrlGet || url == DEVELOPMENT_SERVER.IpUrlGet)
            {
                return DEVELOPMENT_SERVER;
            }
            if (CustomServer != null)
            {
                if (url == CustomServer.UrlGet || url == CustomServer.IpUrlGet)
                {
                    return CustomServer;
                }
            }
            if (url.StartsWith(IXVAREX_URL))
            {
                CustomServer = new Server(url, url.Replace(IXVAREX_URL, IXVAREX_IP));
                return CustomServer;
            }
            if (url.StartsWith(IXVAREX_IP))
            {
                CustomServer = new Server(url.Replace(IXVAREX_IP, IXVAREX_URL), url);
                return CustomServer;
            }
            return null;
        }

        /// <summary>
        /// Removes every /PhoneServer fragment from both inputs before appending the GET and POST
        /// paths, so passing an already built GET URL yields the same GET URL again. A base ending
        /// in IPLPhoneServer is left unchanged, because the fragment needs a slash directly before
        /// it.
        /// </summary>
        Server(string url, string ipUrl)
        {
            const string vars = "";
            const string parsedPart = "/PhoneServer";
            url = url.Replace(parsedPart, "");
            ipUrl = ipUrl.Replace(parsedPart, "");

            UrlGet = url + "/PhoneServer" + vars;
            IpUrlGet = ipUrl + "/PhoneServer" + vars;
            UrlPost = url + "/PhoneServerSec/v2" + vars;
            IpUrlPost = ipUrl + "/PhoneServerSec/v2" + vars;
        }

        public override string ToString()
        {
            return UrlGet;
        }
    }
}
