// Stand-in for the servers' databases: each client's state, kept in memory for the life of the process.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Servers
{
    public sealed class State
    {
        public readonly Dictionary<string, Client> Clients = new Dictionary<string, Client>();
        public readonly List<KeyValuePair<string, string>> SmsCodes = new List<KeyValuePair<string, string>>();

        /// <summary>Phone (digits) → name of the clients the external system registered beyond the data file.</summary>
        public readonly Dictionary<string, string> ExternalClients = new Dictionary<string, string>();

        /// <summary>Phone (digits) → the last SMS code the external system sent to it.</summary>
        public readonly Dictionary<string, string> ExternalSmsCodes = new Dictionary<string, string>();

        /// <summary>Digital code → the validation QR string it stands for at the till.</summary>
        public readonly Dictionary<string, string> DigitalCodes = new Dictionary<string, string>();

        public readonly List<Payment> Payments = new List<Payment>();
        public int LastId = 1000;
        private readonly Random _random = new Random();

        public T Snapshot<T>(Func<State, T> read)
        {
            lock (this)
            {
                return read(this);
            }
        }

        public string NewCode(int length, Func<string, bool> free)
        {
            string code;
            do
            {
                code = _random.Next(1, 10) + string.Concat(Enumerable.Range(1, length - 1).Select(_ => _random.Next(10)));
            }
            while (!free(code));
            return code;
        }

        /// <summary>Prints the SMS instead of sending it.</summary>
        public string SendSms(string phone, int length)
        {
            var code = NewCode(length, _ => true);
            SmsCodes.Add(new KeyValuePair<string, string>(phone, code));
            Console.WriteLine("SMS to " + phone + ": " + code);
            return code;
        }

        public static string Digits(string phone)
        {
            return new string((phone ?? "").Where(char.IsDigit).ToArray());
        }
    }

    public sealed class Client
    {
        public string ClientId;
        public int PublicId;
        public string DeviceId;
        public string DeviceToken;
        public long FirstInstallTimestamp;
        public int LanguageId;
        public int CityId;
        public int Points;
        /// <summary>Points of a promo code that wait for the phone to be confirmed.</summary>
        public int HeldPoints;
        public string Phone;
        public bool PhoneConfirmed;
        public string PhoneToConfirm;
        public string PhoneSmsCode;
        public int PhoneSmsRequests;
        public int PhoneCodeAttempts;
        public bool ExternalAuthorized;
        public string InviteCode;
        public long InviteCodeExpiration;
        public string Best2PayToken;
        public long UserDataVersion;
        public readonly Dictionary<string, string> UrlTokens = new Dictionary<string, string>();
        public readonly List<ValidationCode> Codes = new List<ValidationCode>();
        /// <summary>"card-id:use-timestamp" of every pending applied → its rejected reason (null: accepted).</summary>
        public readonly Dictionary<string, string> PendingResults = new Dictionary<string, string>();
        public readonly HashSet<int> UsedPresents = new HashSet<int>();
        /// <summary>The social cards (Facebook like, VK group, Tripadvisor review) whose points the client got.</summary>
        public readonly HashSet<int> Followed = new HashSet<int>();
        public readonly HashSet<string> MessagesSeen = new HashSet<string>();
        public readonly HashSet<string> PromoCodesUsed = new HashSet<string>();
        /// <summary>Question id → answer (personal info).</summary>
        public readonly Dictionary<string, string> Answers = new Dictionary<string, string>();
        public readonly HashSet<string> SocialIds = new HashSet<string>();
        public readonly List<XElement> FeedbackRecords = new List<XElement>();
        public readonly List<XElement> Forms = new List<XElement>();
        public readonly List<XElement> Orders = new List<XElement>();
        public readonly List<string> GeofencesTriggered = new List<string>();
        public readonly List<BankCard> BankCards = new List<BankCard>();
    }

    public sealed class ValidationCode
    {
        public int CardId;
        public int ClientCouponId;
        public long GenerationTimestamp;

        public XElement ToXml()
        {
            return new XElement("validation-info", new XAttribute("client-coupon-id", ClientCouponId),
                new XAttribute("generation-timestamp", GenerationTimestamp), new XAttribute("server-id", 1));
        }
    }

    public sealed class BankCard
    {
        public int Id;
        public string Mask;
        public string Token;
        public bool Need3Ds;
    }

    public sealed class Payment
    {
        public int Id;
        public int OrderId;
        public Client Client;
        public decimal Amount;
        public string Handler;
        public BankCard Card;
        public BankCard NewCard;
        public bool Paid;
        /// <summary>The bank refused it (a wrong 3-D Secure password).</summary>
        public bool Declined;
        public bool Finished;
    }
}
