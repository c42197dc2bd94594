// Stand-in for every server the app talks to (the loyalty server, the external-integration server, the
// payment-processing server, Best2Pay, the image servers and the captive-portal check): one HTTP server on
// 127.0.0.1 that the app reaches as its proxy (absolute-form requests, CONNECT + TLS for https) or directly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Servers
{
    /// <summary>
    /// Listens on a loopback port and serves each connection on its own task. It parses HTTP/1.1 by
    /// hand: the request line, the headers, a Content-Length body and Expect: 100-continue. After a
    /// CONNECT it switches the same connection to TLS, using a certificate built from best2pay.pem
    /// and best2pay.key. Each request is handled under a lock on the shared State, so the loyalty,
    /// external-integration and payment handlers never run at the same time. Handle routes by URL
    /// to a captive-portal success page, Best2Pay, a fixed PNG for known images, or the ping check.
    /// Otherwise it decrypts a POST body with WireCrypto, passes it to the matching server and
    /// encrypts the reply. Unknown addresses get 404 and handler exceptions get 500. Every request
    /// is logged with its decrypted XML for the Requests snapshot. Stop closes the listener and
    /// every open connection.
    /// </summary>
    public sealed class StandIn
    {
        private readonly TcpListener _listener;
        private readonly List<TcpClient> _connections = new List<TcpClient>();
        private readonly X509Certificate2 _certificate;
        private readonly List<KeyValuePair<string, XElement>> _requests = new List<KeyValuePair<string, XElement>>();
        private readonly PartnerData _data;
        private readonly State _state = new State();
        private readonly ExternalIntegrationServer _externalIntegration;
        private readonly PaymentServers _payments;
        private readonly LoyaltyServer _loyalty;
        private static readonly byte[] Png = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        /// <summary>Snapshot of every client the loyalty server registered.</summary>
        public List<Client> Clients => _state.Snapshot(s => s.Clients.Values.ToList());

        /// <summary>Stand-in only (for tests): every request answered, in order: ("METHOD url", the decrypted XML of a POST, else null).</summary>
        public List<KeyValuePair<string, XElement>> Requests => _state.Snapshot(s => _requests.ToList());

        /// <summary>Every SMS the stand-in "sent", in order: (phone, code).</summary>
        public List<KeyValuePair<string, string>> SmsCodes => _state.Snapshot(s => s.SmsCodes.ToList());

        private StandIn(int port, string dataFile)
        {
            var directory = Path.GetDirectoryName(typeof(StandIn).Assembly.Location);
            _certificate = X509Certificate2.CreateFromPemFile(Path.Combine(directory, "best2pay.pem"), Path.Combine(directory, "best2pay.key"));
            _certificate = X509CertificateLoader.LoadPkcs12(_certificate.Export(X509ContentType.Pkcs12), null);
            _data = new PartnerData(dataFile);
            _externalIntegration = new ExternalIntegrationServer(_data, _state);
            _payments = new PaymentServers(_data, _state);
            _loyalty = new LoyaltyServer(_data, _state);
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        public static StandIn Start(int port, string dataFile)
        {
            var standIn = new StandIn(port, dataFile);
            standIn._listener.Start();
            _ = standIn.AcceptLoop();
            return standIn;
        }

        public void Stop()
        {
            _listener.Stop();
            lock (_connections)
            {
                _connections.ForEach(connection => connection.Dispose());
            }
        }

        private async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                lock (_connections)
                {
                    _connections.Add(client);
                }
                _ = Task.Run(() => Serve(client));
            }
        }

        private async Task Serve(TcpClient tcp)
        {
            using (tcp)
            {
                Stream stream = new BufferedStream(tcp.GetStream());
                var scheme = "http";
                string authority = null;
                try
                {
                    while (true)
                    {
                        var head = ReadLine(stream);
                        if (string.IsNullOrEmpty(head))
                        {
                            return;
                        }
                        var parts = head.Split(' ');
                        var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        for (var line = ReadLine(stream); !string.IsNullOrEmpty(line); line = ReadLine(stream))
                        {
                            var colon = line.IndexOf(':');
                            headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                        }
                        if (parts[0] == "CONNECT")
                        {
                            Write(stream, "HTTP/1.1 200 Connection Established\r\n\r\n");
                            var ssl = new SslStream(tcp.GetStream());
                            await ssl.AuthenticateAsServerAsync(_certificate);
                            stream = new BufferedStream(ssl);
                            scheme = "https";
                            authority = parts[1];
                            continue;
                        }
                        if (headers.TryGetValue("Expect", out var expect) && expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
                        {
                            Write(stream, "HTTP/1.1 100 Continue\r\n\r\n");
                        }
                        var body = new byte[headers.TryGetValue("Content-Length", out var length) ? int.Parse(length) : 0];
                        for (var read = 0; read < body.Length;)
                        {
                            var n = stream.Read(body, read, body.Length - read);
                            if (n == 0)
                            {
                                return;
                            }
                            read += n;
                        }
                        var target = parts[1].StartsWith("http") ? parts[1]
                            : scheme + "://" + (headers.TryGetValue("Host", out var host) ? host : authority) + parts[1];
                        Answer answer;
                        XElement request = null;
                        try
                        {
                            lock (_state)
                            {
                                answer = Handle(parts[0], new Uri(target), body, out request);
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.Error.WriteLine("Servers: " + parts[0] + " " + target + ": " + ex);
                            answer = new Answer(500, "text/plain", Encoding.UTF8.GetBytes(ex.Message));
                        }
                        lock (_state)
                        {
                            _requests.Add(new KeyValuePair<string, XElement>(parts[0] + " " + target, request));
                        }
                        Console.WriteLine("Servers: " + parts[0] + " " + target + " " + answer.Status);
                        var close = headers.TryGetValue("Connection", out var connection) && connection.Equals("close", StringComparison.OrdinalIgnoreCase);
                        Write(stream, "HTTP/1.1 " + answer.Status + " " + (HttpStatusCode)answer.Status + "\r\n" +
                                      "Content-Type: " + answer.ContentType + "\r\nContent-Length: " + answer.Body.Length + "\r\n" +
                                      (answer.Location != null ? "Location: " + answer.Location + "\r\n" : "") +
                                      (close ? "Connection: close\r\n" : "") + "\r\n");
                        stream.Write(answer.Body, 0, answer.Body.Length);
                        stream.Flush();
                        if (close)
                        {
                            return;
                        }
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException || ex is System.Security.Authentication.AuthenticationException)
                {
                }
                finally
                {
                    lock (_connections)
                    {
                        _connections.Remove(tcp);
                    }
                }
            }
        }

        private Answer Handle(string method, Uri url, byte[] body, out XElement request)
        {
            request = null;
            var address = url.GetLeftPart(UriPartial.Path);
            if (address == "http://www.apple.com/library/test/success.html")
            {
                return Answer.Text(200, "text/html", "<HTML><HEAD><TITLE>Success</TITLE></HEAD><BODY>Success</BODY></HTML>");
            }
            if (url.Host == "best2pay.net" || url.Host == "test.best2pay.net")
            {
                return _payments.Best2Pay(method, url, body);
            }
            var image = _data.ImageServers.FirstOrDefault(s => address.StartsWith(s + "/"));
            if (method == "GET" && image != null)
            {
                return _data.Images.Contains(Uri.UnescapeDataString(address.Substring(image.Length + 1)))
                    ? new Answer(200, "image/png", Png) : Answer.Text(404, "text/plain", "No image " + url);
            }
            if (method == "GET" && _data.LoyaltyServers.Any(s => address == s + "/PhoneServer/ping"))
            {
                var partner = url.Query.TrimStart('?').Split('&').Any(p => p == "partner-id=" + (string)_data.Root.Attribute("id"));
                return Answer.Text(200, "text/plain", partner ? "true" : "false");
            }
            Func<string, XElement, string> server = null;
            var type = address.Substring(address.LastIndexOf('/') + 1);
            if (_data.LoyaltyPostAddresses.Any(s => address == s + "/" + type))
            {
                server = _loyalty.Respond;
            }
            if (address == _data.ExternalIntegrationUrl + "/1.0/" + type)
            {
                server = _externalIntegration.Respond;
            }
            if (address == _data.PaymentProcessingUrl + "API/1.0/" + type)
            {
                server = _payments.Respond;
            }
            request = method == "POST" && server != null ? XElement.Parse(WireCrypto.Decrypt(body)) : null;
            var reply = request != null ? server(type, request) : null;
            if (reply == null)
            {
                return Answer.Text(404, "text/plain", "Not found: " + url);
            }
            return new Answer(200, "application/octet-stream", WireCrypto.Encrypt(reply));
        }

        private static string ReadLine(Stream stream)
        {
            var line = new StringBuilder();
            for (var b = stream.ReadByte(); b != '\n'; b = stream.ReadByte())
            {
                if (b < 0)
                {
                    return line.Length == 0 ? null : line.ToString();
                }
                if (b != '\r')
                {
                    line.Append((char)b);
                }
            }
            return line.ToString();
        }

        private static void Write(Stream stream, string text)
        {
            var bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }
    }

    public sealed class Answer
    {
        public readonly int Status;
        public readonly string ContentType;
        public readonly byte[] Body;
        public readonly string Location;

        public Answer(int status, string contentType, byte[] body, string location = null)
        {
            Status = status;
            ContentType = contentType;
            Body = body;
            Location = location;
        }

        public static Answer Text(int status, string contentType, string text, string location = null)
        {
            return new Answer(status, contentType, Encoding.UTF8.GetBytes(text), location);
        }
    }
}
