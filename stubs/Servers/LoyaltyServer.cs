// Stand-in for the loyalty (LP) server: POST …/PhoneServerSec/v2/{type}. Each answer is the partner's data (partner.xml)
// in the form the app's Response classes read, computed against the client's state: registration, language and city,
// points moved by the pendings of the sync, validation codes, promo and invitation codes, phone confirmation, orders.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Servers
{
    public sealed class LoyaltyServer
    {
        private const int CodesPerLoyaltyCard = 10;
        private readonly PartnerData _data;
        private readonly State _state;

        public LoyaltyServer(PartnerData data, State state)
        {
            _data = data;
            _state = state;
        }

        private XElement Data(string name)
        {
            return _data.Root.Element(name);
        }

        private static long Now => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        private static string Error(string errorType)
        {
            return Xml.Reply("error", new XAttribute("error-type", errorType));
        }

        private static XElement Text(string name, string text)
        {
            return new XElement(name, new XCData(text));
        }

        private IEnumerable<int> Ids(string list)
        {
            return _data.Root.Descendants(list).Elements().Select(e => (int)e.Attribute("id"));
        }

        public string Respond(string type, XElement request)
        {
            if (type == "register")
            {
                return Register(request);
            }
            if (type == "log" || type == "push-received")
            {
                return Xml.Reply(type);
            }
            Client client;
            if (!_state.Clients.TryGetValue((string)request.Attribute("client-id") ?? "", out client))
            {
                return Error("not-registered");
            }
            switch (type)
            {
                case "get-languages":
                case "get-cities":
                case "sync-geofences":
                case "sync-gift-certificates":
                    return Xml.Reply(type, Data(type).Attributes(), Data(type).Elements());
                case "get-i18n":
                    var language = (int?)request.Attribute("language-id") ?? 0;
                    var texts = Texts(Ids("languages").Contains(language) ? language : client.LanguageId);
                    return Xml.Reply(type, texts.Attribute("version"), new XElement("texts", texts.Element("texts").Elements()
                        .Select(text => new XElement("text", text.Attribute("key"), Text("value", text.Value)))));
                case "change-language":
                case "change-city":
                    var list = type == "change-city" ? "cities" : "languages";
                    var id = (int?)request.Attribute(type == "change-city" ? "city-id" : "language-id") ?? 0;
                    if (!Ids(list).Contains(id))
                    {
                        return Error("bad-request");
                    }
                    if (type == "change-city")
                    {
                        client.CityId = id;
                        return Xml.Reply(type, new XAttribute("public-id", client.PublicId), new XAttribute("client-id", client.ClientId));
                    }
                    client.LanguageId = id;
                    return Xml.Reply(type);
                case "get-partner-info":
                    var info = new XElement(Data(type).Element("partner-info"));
                    info.Descendants("external-registration-settings").FirstOrDefault()?.SetAttributeValue("user-authorized", client.ExternalAuthorized);
                    return Xml.Reply(type, info);
                case "check-promo-code":
                    return Xml.Reply(type, PromoCode(client, (string)request.Attribute("promo-code")));
                case "generate-invite-friend-promo-code":
                    if (client.InviteCodeExpiration < Now)
                    {
                        client.InviteCode = _state.NewCode(6, code => _data.Root.Element("promo-codes").Elements().All(p => (string)p.Attribute("code") != code) &&
                                                                      _state.Clients.Values.All(c => c.InviteCode != code));
                        client.InviteCodeExpiration = Now + (long)TimeSpan.FromDays((int)_data.Root.Attribute("invite-friend-days")).TotalMilliseconds;
                    }
                    return Xml.Reply(type, new XAttribute("code", client.InviteCode), new XAttribute("expiration-timestamp", client.InviteCodeExpiration));
                case "get-best2pay-token":
                    client.Best2PayToken = Guid.NewGuid().ToString("N");
                    return Xml.Reply(type, new XAttribute("token", client.Best2PayToken));
                case "get-digital-code-for-qrcode":
                    var qr = (string)request.Element("qr-string");
                    if (string.IsNullOrEmpty(qr))
                    {
                        return Error("bad-request");
                    }
                    var digitalCode = _state.DigitalCodes.FirstOrDefault(pair => pair.Value == qr).Key ?? _state.NewCode(6, c => !_state.DigitalCodes.ContainsKey(c));
                    _state.DigitalCodes[digitalCode] = qr;
                    return Xml.Reply(type, new XAttribute("code", digitalCode));
                case "get-personal-url-token":
                    var tokenType = Data("personal-url-tokens").Elements().FirstOrDefault(t => (string)t.Attribute("name") == (string)request.Attribute("token-type"));
                    if (tokenType == null)
                    {
                        return Error("bad-request");
                    }
                    var token = Guid.NewGuid().ToString("N");
                    client.UrlTokens[(string)tokenType.Attribute("name")] = token;
                    return Xml.Reply(type, new XAttribute("token", token),
                        tokenType.Attribute("url") == null ? null : new XAttribute("url", string.Format((string)tokenType.Attribute("url"), token)));
                case "request-phone-confirmation-sms-code":
                    return Xml.Reply(type, new XAttribute("confirmation-status", RequestPhoneCode(client, (string)request.Element("phone"))));
                case "confirm-phone":
                    return Xml.Reply(type, new XAttribute("confirmation-status", ConfirmPhone(client, (string)request.Attribute("code"))));
                case "restore-account":
                    return RestoreAccount(client, request);
                case "add-delivery-order":
                    return DeliveryOrder(client, request);
                case "submit-form":
                    var form = Data("sync").Element("shown-cards").Elements()
                        .FirstOrDefault(c => (string)c.Attribute("type") == "form" && (string)c.Attribute("id") == (string)request.Attribute("card-id"));
                    if (form == null)
                    {
                        return Error("bad-request");
                    }
                    var complete = Answered(form.Element("form-questions"), request);
                    if (complete)
                    {
                        client.Forms.Add(request.Element("answers"));
                    }
                    return Xml.Reply(type, new XAttribute("success", complete), Text("result-text", _data.Text(complete ? "form-submitted" : "form-answers-missing")));
                case "send-user-data":
                    var questions = Ids("questions").Select(q => q.ToString()).ToList();
                    var answers = request.Element("answers").Elements().ToList();
                    var known = answers.All(a => questions.Contains((string)a.Attribute("question-id")));
                    if (known)
                    {
                        SaveAnswers(client, request);
                        client.UserDataVersion = (long)request.Attribute("user-data-last-edit-timestamp");
                    }
                    return Xml.Reply(type, new XAttribute("result", known));
                case "get-bills":
                    var bills = Data("get-bills");
                    return (string)bills.Attribute("card-id") == (string)request.Attribute("card-id") ? Xml.Reply(type, bills.Elements()) : Error("bad-request");
                case "geofence-triggered":
                    var zone = (string)request.Attribute("geofence-id");
                    if (Data("sync-geofences").Descendants("zone").All(z => (string)z.Attribute("id") != zone))
                    {
                        return Error("bad-request");
                    }
                    client.GeofencesTriggered.Add(zone);
                    var pause = (int?)Data("sync-geofences").Attribute("disable-geofencing-minutes");
                    return Xml.Reply(type, pause == null ? null : new XElement("disable-geofencing", new XAttribute("until-timestamp", Now + pause * 60000)));
                case "sync-menu":
                    return SyncMenu(client, request);
                case "sync":
                    return Sync(client, request);
            }
            return null;
        }

        private XElement Texts(int languageId)
        {
            var all = _data.Root.Elements("get-i18n").ToList();
            return all.FirstOrDefault(t => (int)t.Attribute("language-id") == languageId) ??
                   all.First(t => (int)t.Attribute("language-id") == (int)_data.Root.Attribute("default-language-id"));
        }

        private string Register(XElement request)
        {
            const string type = "register";
            if ((string)request.Attribute("partner-id") != (string)_data.Root.Attribute("id"))
            {
                return Xml.Reply(type, new XAttribute("accepted", false), Text("rejected-reason", _data.Text("register-wrong-partner")));
            }
            Func<string, string, int> pick = (list, attribute) =>
            {
                var ids = Ids(list).ToList();
                var id = (int?)request.Attribute(attribute) ?? 0;
                return ids.Contains(id) ? id : ids.Count == 1 ? ids[0] : 0;
            };
            var deviceId = (string)request.Attribute("device-id");
            var earlier = _state.Clients.Values.Where(c => deviceId != null && c.DeviceId == deviceId).OrderBy(c => c.FirstInstallTimestamp).FirstOrDefault();
            var language = pick("languages", "selected-language-id");
            var client = new Client
            {
                ClientId = Guid.NewGuid().ToString("N"),
                PublicId = 100000 + _state.Clients.Count + 1,
                DeviceId = deviceId,
                DeviceToken = (string)request.Attribute("device-token"),
                FirstInstallTimestamp = earlier?.FirstInstallTimestamp ?? Now,
                LanguageId = language != 0 ? language : pick("languages", "default-language-id"),
                CityId = pick("cities", "selected-city-id"),
                Points = (int)_data.Root.Attribute("start-points")
            };
            _state.Clients[client.ClientId] = client;
            return Xml.Reply(type, new XAttribute("accepted", true), new XAttribute("client-id", client.ClientId),
                new XAttribute("public-id", client.PublicId), new XAttribute("current-server-timestamp", Now),
                new XAttribute("first-install", earlier == null), new XAttribute("first-install-timestamp", client.FirstInstallTimestamp),
                new XAttribute("multi-language", Ids("languages").Count() > 1), new XAttribute("selected-language-id", client.LanguageId),
                new XAttribute("multi-city", Ids("cities").Count() > 1), new XAttribute("selected-city-id", client.CityId));
        }

        /// <summary>A code of the partner's promo codes or another client's invitation code: accepted, retry (unknown) or rejected.</summary>
        private object[] PromoCode(Client client, string code)
        {
            var promo = Data("promo-codes").Elements().FirstOrDefault(p => (string)p.Attribute("code") == code);
            var inviter = promo != null || string.IsNullOrEmpty(code) ? null
                : _state.Clients.Values.FirstOrDefault(c => c.InviteCode == code && c.InviteCodeExpiration > Now);
            string refusal = promo == null && inviter == null ? "promo-wrong" : inviter == client ? "promo-own"
                : client.PromoCodesUsed.Contains(code) || inviter != null && client.PromoCodesUsed.Contains("invite") ? "promo-used" : null;
            if (refusal != null)
            {
                return new object[] { new XAttribute("result", refusal == "promo-wrong" ? "retry" : "rejected"), Text("result-text", _data.Text(refusal)) };
            }
            client.PromoCodesUsed.Add(inviter == null ? code : "invite");
            var points = (int)(promo ?? _data.Root).Attribute(promo != null ? "points" : "invite-friend-points");
            var needsPhone = (bool?)promo?.Attribute("requires-phone-confirmation") == true;
            if (inviter != null)
            {
                inviter.Points += points;
            }
            if (needsPhone && !client.PhoneConfirmed)
            {
                client.HeldPoints += points;
            }
            else
            {
                client.Points += points;
            }
            return new object[]
            {
                new XAttribute("result", "accepted"), Text("result-text", string.Format(_data.Text("promo-accepted"), points)),
                needsPhone ? new XElement("phone-confirmation", new XAttribute("is-confirmed", client.PhoneConfirmed)) : null
            };
        }

        private string RequestPhoneCode(Client client, string phone)
        {
            if (_state.Clients.Values.Any(c => c != client && c.PhoneConfirmed && State.Digits(c.Phone) == State.Digits(phone)))
            {
                return "phone-exists";
            }
            if (++client.PhoneSmsRequests > 3)
            {
                return "use-techsupport";
            }
            client.PhoneToConfirm = phone;
            client.PhoneSmsCode = _state.SendSms(phone, 4);
            client.PhoneCodeAttempts = 0;
            return "accepted";
        }

        private string ConfirmPhone(Client client, string code)
        {
            if (client.PhoneCodeAttempts >= 3)
            {
                return "use-techsupport";
            }
            if (client.PhoneSmsCode == null || code != client.PhoneSmsCode)
            {
                client.PhoneCodeAttempts++;
                return "rejected";
            }
            client.Phone = client.PhoneToConfirm;
            client.PhoneConfirmed = true;
            client.PhoneSmsCode = null;
            client.Points += client.HeldPoints;
            client.HeldPoints = 0;
            return "accepted";
        }

        /// <summary>Moves the points of the client found by confirmed phone, e-mail answer or social account id to this one.</summary>
        private string RestoreAccount(Client client, XElement request)
        {
            var phone = State.Digits((string)request.Element("phone"));
            var email = ((string)request.Element("email") ?? "").Trim();
            var socialIds = new[] { "vkontakte-id", "facebook-id", "twitter-id" }.Select(a => (string)request.Attribute(a)).Where(id => !string.IsNullOrEmpty(id));
            var other = _state.Clients.Values.FirstOrDefault(c => c != client &&
                (phone.Length > 0 && c.PhoneConfirmed && State.Digits(c.Phone) == phone ||
                 email.Length > 0 && c.Answers.Values.Any(a => string.Equals(a, email, StringComparison.OrdinalIgnoreCase)) ||
                 socialIds.Any(c.SocialIds.Contains)));
            if (other == null)
            {
                return Xml.Reply("restore-account", new XAttribute("success", false), Text("result-text", _data.Text("restore-not-found")));
            }
            var points = other.Points;
            client.Points += points;
            other.Points = 0;
            if (other.PhoneConfirmed)
            {
                client.Phone = other.Phone;
                client.PhoneConfirmed = true;
                other.PhoneConfirmed = false;
            }
            return Xml.Reply("restore-account", new XAttribute("success", true), Text("result-text", string.Format(_data.Text("restore-done"), points)));
        }

        private string DeliveryOrder(Client client, XElement request)
        {
            var menu = Data("sync-menu");
            var ordered = request.Element("items").Elements().Select(item => new
            {
                MenuItem = menu.Element("menu-items").Elements().FirstOrDefault(m => (string)m.Attribute("id") == (string)item.Attribute("menu-item-id")),
                Count = (int)item.Attribute("order-count")
            }).ToList();
            var delivery = (string)request.Attribute("delivery-type") == "DeliveryOk";
            var settings = menu.Element("menu");
            var total = ordered.Where(o => o.MenuItem != null).Sum(o => (int)o.MenuItem.Attribute("price") * o.Count);
            var format = (string)Data("get-partner-info").Element("partner-info").Attribute("currency-format");
            string refusal = ordered.Count == 0 ? _data.Text("order-empty")
                : ordered.Any(o => o.MenuItem == null || o.Count <= 0) ? _data.Text("order-unknown-item")
                : !Answered(settings.Element(delivery ? "delivery-questions" : "pick-up-form-questions"), request) ? _data.Text("order-answers-missing")
                : delivery && total < (int)settings.Attribute("minimal-delivery-order-amount")
                    ? string.Format(_data.Text("order-minimal"), string.Format(format, (int)settings.Attribute("minimal-delivery-order-amount"))) : null;
            if (refusal != null)
            {
                return Xml.Reply("add-delivery-order", new XAttribute("accepted", false), Text("result-text", refusal));
            }
            if (delivery && total < (int)settings.Attribute("delivery-price-free-after-amount"))
            {
                total += (int)settings.Attribute("delivery-price-amount");
            }
            var number = ++_state.LastId;
            client.Orders.Add(request);
            return Xml.Reply("add-delivery-order", new XAttribute("accepted", true),
                Text("result-text", string.Format(_data.Text("order-accepted"), number, string.Format(format, total))));
        }

        /// <summary>Whether the request answers every required question of the list.</summary>
        private static bool Answered(XElement questions, XElement request)
        {
            var answered = (request.Element("answers")?.Elements() ?? Enumerable.Empty<XElement>())
                .Where(a => !string.IsNullOrWhiteSpace((string)a.Element("value"))).Select(a => (string)a.Attribute("question-id")).ToList();
            return questions.Elements().Where(q => (bool?)q.Attribute("required") == true).All(q => answered.Contains((string)q.Attribute("id")));
        }

        private static void SaveAnswers(Client client, XElement request)
        {
            foreach (var answer in request.Element("answers")?.Elements() ?? Enumerable.Empty<XElement>())
            {
                client.Answers[(string)answer.Attribute("question-id")] = (string)answer.Element("value");
            }
        }

        private string SyncMenu(Client client, XElement request)
        {
            var menu = Data("sync-menu");
            return Xml.Reply("sync-menu", menu.Element("menu"),
                Diff(request.Element("menu-items"), "menu-items", menu.Element("menu-items").Elements().Select(item => MenuItem(client, item))),
                Diff(request.Element("categories"), "categories", menu.Element("categories").Elements()));
        }

        /// <summary>The menu item with its present (if any) given to this client: the item's version follows the present's.</summary>
        private XElement MenuItem(Client client, XElement item)
        {
            var card = item.Element("card");
            if (card == null)
            {
                return item;
            }
            var copy = new XElement(item);
            var clientCard = ClientCard(client, card, true);
            copy.Element("card").ReplaceWith(clientCard);
            copy.SetAttributeValue("version", (long)item.Attribute("version") + (long)clientCard.Attribute("version") - (long)card.Attribute("version"));
            return copy;
        }

        /// <summary>name-to-add, name-to-update and name-to-remove against the ids and versions the client has.</summary>
        private static IEnumerable<XElement> Diff(XElement known, string name, IEnumerable<XElement> current)
        {
            var versions = (known?.Elements() ?? Enumerable.Empty<XElement>()).ToDictionary(e => (string)e.Attribute("id"), e => e);
            var items = current.ToList();
            yield return new XElement(name + "-to-add", items.Where(e => !versions.ContainsKey((string)e.Attribute("id"))));
            yield return new XElement(name + "-to-update", items.Where(e => versions.ContainsKey((string)e.Attribute("id")) &&
                                                                            (string)versions[(string)e.Attribute("id")].Attribute("version") != (string)e.Attribute("version")));
            yield return new XElement(name + "-to-remove", versions.Values.Where(v => items.All(e => (string)e.Attribute("id") != (string)v.Attribute("id"))));
        }

        private string Sync(Client client, XElement request)
        {
            var sync = Data("sync");
            var pendings = request.Element("pendings").Elements().Select(p => Pending(client, p)).ToList();
            client.FeedbackRecords.AddRange(request.Element("feedback-records").Elements());
            SaveAnswers(client, request);
            client.SocialIds.UnionWith(request.Element("social-accounts").Elements().Select(a => (string)a.Attribute("id")).Where(id => !string.IsNullOrEmpty(id)));
            client.DeviceToken = (string)request.Attribute("device-token") ?? client.DeviceToken;
            if (request.Attribute("entered-promo-code") != null)
            {
                PromoCode(client, (string)request.Attribute("entered-promo-code"));
            }
            var liked = request.Descendants("like").Append(request.Element("tripadvisor-like")).Where(like => (bool?)like?.Attribute("is-liked") == true)
                .Select(like => (int)like.Attribute("card-id")).ToList();
            foreach (var card in sync.Element("shown-cards").Elements().Where(card => liked.Contains((int)card.Attribute("id"))))
            {
                if (client.Followed.Add((int)card.Attribute("id")))
                {
                    client.Points += (int?)card.Attribute("follow-points") ?? 0;
                }
            }
            var shown = new List<XElement>();
            var hidden = sync.Element("hidden-cards").Elements().ToList();
            foreach (var card in sync.Element("shown-cards").Elements())
            {
                var used = client.UsedPresents.Contains((int)card.Attribute("id")) && (bool?)card.Attribute("move-to-hidden-after-use") == true
                           || client.Followed.Contains((int)card.Attribute("id"));
                (used ? hidden : shown).Add(ClientCard(client, card, !used));
            }
            var messages = sync.Element("messages").Elements().Where(m => client.MessagesSeen.Add((string)m.Attribute("id"))).ToList();
            return Xml.Reply("sync", sync.Attributes(), sync.Elements().Where(e => !e.Name.LocalName.EndsWith("cards") && e.Name != "messages"),
                new XAttribute("current-server-timestamp", Now), new XAttribute("points", client.Points),
                new XAttribute("texts-version", (string)Texts(client.LanguageId).Attribute("version")),
                new XAttribute("partner-info-version", (string)Data("get-partner-info").Element("partner-info").Attribute("version")),
                new XAttribute("menu-version", (string)Data("sync-menu").Element("menu").Attribute("version")),
                new XAttribute("geofences-version", (string)Data("sync-geofences").Attribute("version")),
                new XAttribute("gift-certificates-version", (string)Data("sync-gift-certificates").Attribute("version")),
                new XAttribute("user-data-version", client.UserDataVersion),
                new XElement("shown-cards", shown), new XElement("hidden-cards", hidden), new XElement("pendings", pendings),
                new XElement("messages", messages));
        }

        /// <summary>The card as this client gets it: its links with its id, loyalty cards with its unused validation codes, presents with one code
        /// (the version follows the code, so that the app takes the new one).</summary>
        private XElement ClientCard(Client client, XElement card, bool issueCodes)
        {
            var copy = new XElement(card);
            foreach (var link in copy.Descendants().Attributes().Where(a => a.Value.Contains("{client-id}")))
            {
                link.Value = link.Value.Replace("{client-id}", client.ClientId);
            }
            var id = (int)card.Attribute("id");
            var type = (string)card.Attribute("type");
            if (type == "bonuscard" || type == "discountcard" || type == "pay-with-points-card")
            {
                copy.Add(new XElement("validation-infos", Codes(client, id, CodesPerLoyaltyCard).Select(c => c.ToXml())));
            }
            if (type == "present" && issueCodes)
            {
                var code = Codes(client, id, 1)[0];
                copy.Add(code.ToXml());
                copy.SetAttributeValue("version", (long)card.Attribute("version") + code.ClientCouponId);
            }
            return copy;
        }

        private List<ValidationCode> Codes(Client client, int cardId, int count)
        {
            while (client.Codes.Count(c => c.CardId == cardId) < count)
            {
                client.Codes.Add(new ValidationCode { CardId = cardId, ClientCouponId = ++_state.LastId, GenerationTimestamp = Now });
            }
            return client.Codes.Where(c => c.CardId == cardId).ToList();
        }

        /// <summary>Applies a pending once (a pending sent again gets the same answer): null if accepted, else the reason.</summary>
        private XElement Pending(Client client, XElement pending)
        {
            var key = (string)pending.Attribute("card-id") + ":" + (string)pending.Attribute("use-timestamp");
            string reason;
            if (!client.PendingResults.TryGetValue(key, out reason))
            {
                client.PendingResults[key] = reason = ApplyPending(client, pending);
            }
            return new XElement("pending", pending.Attribute("card-id"), pending.Attribute("use-timestamp"),
                reason == null ? null : new XAttribute("rejected-reason", reason));
        }

        private string ApplyPending(Client client, XElement pending)
        {
            var card = _data.Root.Descendants("card").FirstOrDefault(c => (string)c.Attribute("id") == (string)pending.Attribute("card-id"));
            if (card == null)
            {
                return "NotFound";
            }
            var cardId = (int)card.Attribute("id");
            var clientCouponId = (int?)pending.Element("validation-info")?.Attribute("client-coupon-id");
            var code = client.Codes.FirstOrDefault(c => c.CardId == cardId && c.ClientCouponId == clientCouponId);
            if (code == null)
            {
                return "Error";
            }
            client.Codes.Remove(code);
            var price = 0;
            switch ((string)pending.Attribute("pending-type"))
            {
                case "BonusCard":
                    client.Points += (int)((long)pending.Attribute("amount") * (int)card.Attribute("bonus-percent") / (100 * Math.Max(1, (int)pending.Attribute("multiplier"))));
                    return null;
                case "PayWithPointsCard":
                    price = (int)pending.Attribute("points-spent");
                    break;
                case "Present":
                    var free = Data("sync").Element("features").Elements().Any(f => f.Value == "validate-present-without-removing-points");
                    price = free ? 0 : (int)card.Attribute("price");
                    break;
            }
            if (price > client.Points)
            {
                return "LowCredit";
            }
            client.Points -= price;
            if ((string)pending.Attribute("pending-type") == "Present")
            {
                client.UsedPresents.Add(cardId);
            }
            return null;
        }
    }
}
