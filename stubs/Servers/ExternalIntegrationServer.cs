// Stand-in for the partner's external-integration server ({ExternalIntegration.ServerUrl}/1.0/{type}): the partner's own
// client base, which finds clients by phone, registers new ones and confirms them by an SMS code (printed, not sent), sent
// when it finds or registers the client and again on request.
using System.Linq;
using System.Xml.Linq;

namespace Servers
{
    public sealed class ExternalIntegrationServer
    {
        private readonly PartnerData _data;
        private readonly State _state;

        public ExternalIntegrationServer(PartnerData data, State state)
        {
            _data = data;
            _state = state;
        }

        public string Respond(string type, XElement request)
        {
            var phone = State.Digits((string)request.Element("phone"));
            var known = _state.ExternalClients.ContainsKey(phone) ||
                        _data.Root.Element("external-clients").Elements("client").Any(c => State.Digits((string)c.Attribute("phone")) == phone);
            Client client;
            _state.Clients.TryGetValue((string)request.Attribute("client-id") ?? "", out client);
            bool SendCode(bool send)
            {
                if (send)
                {
                    _state.ExternalSmsCodes[phone] = _state.SendSms((string)request.Element("phone"), _data.SmsCodeLength);
                }
                return send;
            }
            switch (type)
            {
                case "check-client-existence":
                    return Xml.Reply(type, Xml.Tag("found", SendCode(known)));
                case "register-new-client":
                    var name = ((string)request.Element("name") ?? "").Trim() + " " + ((string)request.Element("surname") ?? "").Trim();
                    var refusal = phone.Length == 0 ? "eis-wrong-phone" : known ? "eis-phone-exists" : name.Trim().Length == 0 ? "eis-name-required" : null;
                    if (refusal == null)
                    {
                        _state.ExternalClients[phone] = name.Trim();
                        SendCode(true);
                    }
                    return Xml.Reply(type, Xml.Tag("accepted", refusal == null), Xml.Message(refusal == null ? null : _data.Text(refusal)));
                case "sms-code-request":
                    return Xml.Reply(type, Xml.Tag("result", SendCode(known)), Xml.Message(known ? null : _data.Text("eis-wrong-phone")));
                case "sms-verification":
                    string code;
                    var accepted = _state.ExternalSmsCodes.TryGetValue(phone, out code) && code == (string)request.Element("sms-code")?.Attribute("value");
                    if (accepted)
                    {
                        _state.ExternalSmsCodes.Remove(phone);
                        if (client != null)
                        {
                            client.ExternalAuthorized = true;
                            client.Phone = (string)request.Element("phone");
                        }
                    }
                    return Xml.Reply(type, Xml.Tag("accepted", accepted), Xml.Message(accepted ? null : _data.Text("eis-wrong-code")));
            }
            return null;
        }
    }
}
