// Stand-in for the payment-processing server ({PPServerAddress}API/1.0/{type}) and for Best2Pay
// (https://best2pay.net/ and https://test.best2pay.net/: webapi/Purchase and the 3-D Secure page it answers with).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace Servers
{
    /// <summary>
    /// Serves the payment-processing requests and the Best2Pay pages from the partner data and the
    /// shared State, without charging anything. Respond first checks the client login and public
    /// id, then lists or removes bound cards, creates a payment, or reports a payment's status.
    /// Intent validates the request and records a Payment with an order id and an MD5 signature
    /// over the configured sector, the order id and the password. Best2Pay matches a form to an
    /// unfinished payment by that order id and checks the sector, currency, signature, amount and a
    /// three-digit CVC. It then either marks the payment paid and redirects to the success URL, or
    /// answers with a 3-D Secure page whose password is compared with a configured one.
    /// get-payment-status reports the outcome, stores a new card when asked, and marks the payment
    /// finished, after which Best2Pay no longer finds it.
    /// </summary>
    public sealed class PaymentServers
    {
        private readonly PartnerData _data;
        private readonly State _state;
        private XElement Settings => _data.Root.Element("payment-processing");

        public PaymentServers(PartnerData data, State state)
        {
            _data = data;
            _state = state;
        }

        public string Respond(string type, XElement request)
        {
            Client client;
            if (!_state.Clients.TryGetValue((string)request.Attribute("client-login") ?? "", out client) ||
                client.PublicId.ToString() != (string)request.Attribute("public-client-id"))
            {
                return Status(type, "ERROR", _data.Text("payment-unknown-client"), type == "payment-intent" ? new XAttribute("payment-id", 0) : null);
            }
            switch (type)
            {
                case "get-bound-bank-cards":
                    return Xml.Reply(type, client.BankCards.Select(card => new XElement("bank-card",
                        new XAttribute("bank-card-id", card.Id), new XAttribute("card-mask", card.Mask), new XAttribute("token", card.Token),
                        new XAttribute("token-status", card.Need3Ds ? "NEED_3DS" : "NO_NEED_3DS"))));
                case "forget-bank-card":
                    var forgotten = client.BankCards.RemoveAll(card => card.Id.ToString() == (string)request.Element("bank-card")?.Attribute("bank-card-id"));
                    return forgotten > 0 ? Status(type, "SUCCEEDED", null) : Status(type, "ERROR", _data.Text("payment-unknown-bank-card"));
                case "payment-intent":
                    return Intent(client, request);
                case "get-payment-status":
                    return PaymentStatus(client, request);
            }
            return null;
        }

        private string Intent(Client client, XElement request)
        {
            const string type = "payment-intent";
            var payment = new Payment
            {
                Client = client,
                Amount = decimal.Parse(request.Element("purchase-amount").Value, CultureInfo.InvariantCulture),
                Handler = request.Element("handler-type").Value
            };
            string refusal = null;
            if (request.Element("bank-card-id") != null)
            {
                payment.Card = client.BankCards.FirstOrDefault(card => card.Id.ToString() == request.Element("bank-card-id").Value);
                refusal = payment.Card == null ? "payment-unknown-bank-card" : null;
            }
            if (payment.Handler == "BUY_CERTIFICATE")
            {
                var certificate = request.Element("certificate");
                var certificates = _data.Root.Element("sync-gift-certificates");
                var item = certificates.Element("gift-certificate-items").Elements().FirstOrDefault(i => (string)i.Attribute("id") == certificate.Element("certificate-id").Value);
                var imageKnown = certificates.Element("gift-certificates-images").Elements().Any(i => (string)i.Attribute("id") == certificate.Element("certificate-image-id").Value);
                refusal = item == null || !imageKnown || (decimal)item.Attribute("price") != payment.Amount ? "payment-unknown-certificate"
                    : string.IsNullOrWhiteSpace(certificate.Element("delivery-email").Value) ? "payment-no-email" : refusal;
            }
            if (payment.Handler == "PUBLIC_UTILITIES" &&
                !_data.Root.Descendants("bill").Any(bill => (string)bill.Attribute("bill-number") == request.Element("public-utilities").Element("personal-account").Value))
            {
                refusal = "payment-unknown-bill";
            }
            if (payment.Amount <= 0)
            {
                refusal = "payment-wrong-amount";
            }
            if (refusal != null)
            {
                return Status(type, "NOT_ALLOWED", _data.Text(refusal), new XAttribute("payment-id", 0));
            }
            payment.Id = ++_state.LastId;
            payment.OrderId = ++_state.LastId;
            payment.Paid = payment.Card != null && !payment.Card.Need3Ds;
            _state.Payments.Add(payment);
            return Status(type, "IN_PROGRESS", null, new XAttribute("payment-id", payment.Id), new XElement("payment-info",
                new XElement("currency-id", Settings.Attribute("currency").Value), new XElement("sector-id", Settings.Attribute("sector").Value),
                new XElement("signature", Signature(payment.OrderId)), new XElement("order-id", payment.OrderId)));
        }

        private string PaymentStatus(Client client, XElement request)
        {
            const string type = "get-payment-status";
            var payment = _state.Payments.FirstOrDefault(p => p.Client == client && p.Id.ToString() == request.Element("payment-id").Value);
            if (payment == null)
            {
                return Status(type, "ERROR", _data.Text("payment-unknown"));
            }
            if (payment.Declined)
            {
                payment.Finished = true;
                return Status(type, "ERROR", _data.Text("three-ds-declined"));
            }
            if (!payment.Paid)
            {
                return Status(type, "IN_PROGRESS", null);
            }
            if (!payment.Finished && payment.NewCard != null && (bool)request.Element("remember-bank-card") &&
                client.BankCards.All(card => card.Mask != payment.NewCard.Mask))
            {
                client.BankCards.Add(payment.NewCard);
            }
            payment.Finished = true;
            return Status(type, "SUCCEEDED", _data.Text("payment-succeeded"));
        }

        private static string Status(string type, string status, string message, params object[] content)
        {
            return Xml.Reply(type, new XAttribute("status", status), content, message == null ? null : new XElement("message", new XCData(message)));
        }

        private string Signature(int orderId)
        {
            var text = Settings.Attribute("sector").Value + orderId + Settings.Attribute("password").Value;
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }

        /// <summary>Best2Pay: webapi/Purchase (a form, values not URL-encoded by the app) and the 3-D Secure confirmation.</summary>
        public Answer Best2Pay(string method, Uri url, byte[] body)
        {
            var form = (method == "POST" ? Encoding.UTF8.GetString(body) : url.Query.TrimStart('?')).Split('&')
                .Select(pair => pair.Split(new[] { '=' }, 2)).Where(pair => pair.Length == 2)
                .ToDictionary(pair => pair[0], pair => Uri.UnescapeDataString(pair[1]));
            var orderId = form.GetValueOrDefault("id");
            var payment = _state.Payments.FirstOrDefault(p => !p.Finished && p.OrderId.ToString() == orderId);
            if (url.AbsolutePath == "/webapi/Confirm3DS" && payment != null)
            {
                payment.Paid = form.GetValueOrDefault("password") == Settings.Attribute("three-ds-password").Value;
                payment.Declined = !payment.Paid;
                return Answer.Text(302, "text/html", "", Settings.Attribute("three-ds-return-url").Value + "?id=" + payment.OrderId);
            }
            if (url.AbsolutePath != "/webapi/Purchase" || payment == null)
            {
                return Refuse("Unknown order");
            }
            if (form.GetValueOrDefault("sector") != Settings.Attribute("sector").Value || form.GetValueOrDefault("currency") != Settings.Attribute("currency").Value ||
                form.GetValueOrDefault("signature") != Signature(payment.OrderId) || form.GetValueOrDefault("action") != "pay")
            {
                return Refuse("Wrong signature");
            }
            decimal amount;
            if (!decimal.TryParse(form.GetValueOrDefault("amount", "").Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out amount) ||
                amount != payment.Amount)
            {
                return Refuse("Wrong amount");
            }
            if (form.GetValueOrDefault("cvc", "").Length != 3 || !form["cvc"].All(char.IsDigit))
            {
                return Refuse("Wrong CVC");
            }
            var card = form.ContainsKey("token") ? payment.Client.BankCards.FirstOrDefault(c => c.Token == form["token"]) : NewCard(form);
            if (card == null)
            {
                return Refuse("Wrong card");
            }
            payment.NewCard = form.ContainsKey("token") ? null : card;
            if (!card.Need3Ds)
            {
                payment.Paid = true;
                return Answer.Text(302, "text/html", "", Settings.Attribute("success-url").Value + "?id=" + payment.OrderId);
            }
            return Answer.Text(200, "text/html; charset=utf-8", "<html><body><h1>3-D Secure</h1><p>" + card.Mask + ", " + payment.Amount +
                "</p><form action=\"" + url.GetLeftPart(UriPartial.Authority) + "/webapi/Confirm3DS\" method=\"post\">" +
                "<input type=\"hidden\" name=\"id\" value=\"" + payment.OrderId + "\"/><input type=\"password\" name=\"password\" placeholder=\"" +
                _data.Text("three-ds-password") + "\"/><input type=\"submit\" value=\"" + _data.Text("three-ds-confirm") + "\"/></form></body></html>");
        }

        private BankCard NewCard(Dictionary<string, string> form)
        {
            var pan = form.GetValueOrDefault("pan", "");
            int month, year;
            if (pan.Length < 13 || pan.Length > 19 || !pan.All(char.IsDigit) || !Luhn(pan) ||
                !int.TryParse(form.GetValueOrDefault("month"), out month) || month < 1 || month > 12 ||
                !int.TryParse(form.GetValueOrDefault("year"), out year) || new DateTime(year % 100 + 2000, month, 1).AddMonths(1) <= DateTime.Now)
            {
                return null;
            }
            return new BankCard
            {
                Id = ++_state.LastId,
                Mask = pan.Substring(0, 6) + new string('*', pan.Length - 10) + pan.Substring(pan.Length - 4),
                Token = Guid.NewGuid().ToString("N"),
                Need3Ds = Settings.Attribute("three-ds-prefixes").Value.Split(' ').Any(pan.StartsWith)
            };
        }

        private static bool Luhn(string pan)
        {
            var sum = pan.Reverse().Select((c, i) => (c - '0') * (i % 2 == 1 ? 2 : 1)).Sum(d => d > 9 ? d - 9 : d);
            return sum % 10 == 0;
        }

        private static Answer Refuse(string description)
        {
            return Answer.Text(400, "application/xml", "<error><description>" + description + "</description></error>");
        }
    }
}
