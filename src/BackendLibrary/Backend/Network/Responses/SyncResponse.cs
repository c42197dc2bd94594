/*
 * Parses the reply to a sync request into read-only properties that SyncTask later copies into the
 * model. Parse works through the root element in one pass. Scalar values are read straight from
 * the root, and lists come from named containers through the Items helper, with converters such as
 * Section, Message and ModelParser.Card. An optional part such as update leaves its property null
 * when it is absent. The shown-cards list is split so that loyalty cards stay out of ShownCards,
 * while the bonus, discount and pay-with-points cards are picked out separately. Parse must run
 * before any property is read, and Section needs the global LpBackend instance for image sizes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
using BackendLibrary.Backend.Network.ResponseParser;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.LogFolder;
using BackendLibrary.UtilsFolder;

namespace BackendLibrary.Backend.Network.Responses
{
    /// <summary>
    /// Состояние клиента на сервере после запроса sync: скаляры - атрибуты &lt;response type="sync"&gt;, разделы
    /// (&lt;parent-section&gt;, &lt;child-section&gt;), карты (shown-cards - вместе с бонусной, дисконтной картой и картой оплаты
    /// баллами; hidden-cards), ответы на pending, сообщения, серверы картинок, обновление, версии данных для Sync*Task.
    /// </summary>
    public class SyncResponse : Response
    {
        /// <summary>
        /// The server clock at the time of the sync; SyncTask stores it as LastSyncTimestampServer
        /// beside its own local time.
        /// </summary>
        public long CurrentServerTimestamp { get; private set; }
        public int Points { get; private set; }
        public List<Section> Sections { get; private set; }
        public List<Card> ShownCards { get; private set; }
        public List<Card> HiddenCards { get; private set; }
        public BonusCard BonusCard { get; private set; }
        public DiscountCard DiscountCard { get; private set; }
        public PayWithPointsCard PayWithPointsCard { get; private set; }
        public List<string> Features { get; private set; }
        public List<ServerMessage> Messages { get; private set; }
        public List<PendingResponse> PendingResponses { get; private set; }
        public List<ImageServer> ImageServers { get; private set; }
        public string PPServerAddress { get; private set; }
        public string UserDataServerAddress { get; private set; }
        public UpdateInfo UpdateInfo { get; private set; }
        public int StartPresentId { get; private set; }
        public bool CanUseStartPresentNow { get; private set; }
        public string CantUseStartPresentReason { get; private set; }
        public bool PromoCodeEnabled { get; private set; }
        public string TextToAskPromoCode { get; private set; }
        public string TextToEnterPromoCode { get; private set; }
        public bool AskToLeaveMarketFeedback { get; private set; }
        public bool NeedToAskFeedbackAfterBonuscardValidation { get; private set; }
        public LogLevel LogLevel { get; private set; }
        public int OffersSectionId { get; private set; }
        public int PresentsSectionId { get; private set; }
        public int OpenUrlTriggerCardId { get; private set; }
        public string TimeZoneOffset { get; private set; }
        /// <summary>
        /// SyncTask compares each of these six versions with its local copy, and a difference
        /// schedules the matching follow-up task.
        /// </summary>
        public long TextsVersion { get; private set; }
        public long PartnerInfoVersion { get; private set; }
        public long MenuVersion { get; private set; }
        public long GeofencesVersion { get; private set; }
        public long GiftCertificatesVersion { get; private set; }
        public long UserDataVersion { get; private set; }

        public SyncResponse(string responseString)
            : base(responseString)
        {
        }

        public override void Parse()
        {
            XElement e = RootElement;
            CurrentServerTimestamp = e.Long("current-server-timestamp");
            Points = e.Int("points");
            Sections = e.Items("sections", Section);
            List<Card> shownCards = e.Items("shown-cards", ModelParser.Card);
            // Loyalty cards are dropped from ShownCards, but the unfiltered shownCards list is
            // kept for the three lookups below.
            ShownCards = shownCards.Where(card => !(card is LoyaltyCard)).ToList();
            HiddenCards = e.Items("hidden-cards", ModelParser.Card);
            // OfType runs on the unfiltered list, so each special card is found even when it is a
            // LoyaltyCard. If two of a kind are sent, only the first is kept; if none is sent, the
            // property is null.
            BonusCard = shownCards.OfType<BonusCard>().FirstOrDefault();
            DiscountCard = shownCards.OfType<DiscountCard>().FirstOrDefault();
            PayWithPointsCard = shownCards.OfType<PayWithPointsCard>().FirstOrDefault();
            Features = e.Items("features", feature => feature.Value);
            Messages = e.Items("messages", Message);
            // rejected-reason is optional; when it is missing the pending gets a null reason, and
            // SyncTask does not log it as rejected.
            PendingResponses = e.Items("pendings", pending => new PendingResponse(pending.Int("card-id"), pending.Long("use-timestamp"),
                pending.Contains("rejected-reason") ? pending.Enum<PendingRejectedReason>("rejected-reason") : (PendingRejectedReason?) null));
            // Each image server is built from its url attribute alone; SyncTask makes the first
            // one current if none is chosen yet.
            ImageServers = e.Items("image-servers", server => new ImageServer(server.GetAttributeValue("url")));
            PPServerAddress = e.GetAttributeValue("pp-server-address");
            UserDataServerAddress = e.GetAttributeValue("user-data-server-address");
            // Without an update element UpdateInfo stays null, which SyncTask reads as no update
            // offered.
            XElement update = e.Element("update");
            UpdateInfo = update == null ? null : new UpdateInfo(update.Enum<UpdateType>("type"), update.GetAttributeValue("version"),
                update.Int("build"), update.GetAttributeValue("url"));
            StartPresentId = e.Int("start-present-id");
            CanUseStartPresentNow = e.Bool("can-use-start-present-now");
            CantUseStartPresentReason = e.GetCData("cant-use-start-present-reason");
            PromoCodeEnabled = e.Bool("promo-code-enabled");
            TextToAskPromoCode = e.GetCData("text-to-ask-promo-code");
            TextToEnterPromoCode = e.GetCData("text-to-enter-promo-code");
            AskToLeaveMarketFeedback = e.Bool("ask-to-leave-market-feedback");
            NeedToAskFeedbackAfterBonuscardValidation = e.Bool("need-to-ask-feedback-after-bonuscard-validation");
            // SyncTask also copies this level into LpLogger.MinLevelToServer.
            LogLevel = e.Enum<LogLevel>("log-level");
            OffersSectionId = e.Int("offers-section-id");
            PresentsSectionId = e.Int("presents-section-id");
            OpenUrlTriggerCardId = e.Int("open-url-trigger-card-id");
            TimeZoneOffset = e.GetAttributeValue("time-zone-offset");
            TextsVersion = e.Long("texts-version");
            PartnerInfoVersion = e.Long("partner-info-version");
            MenuVersion = e.Long("menu-version");
            GeofencesVersion = e.Long("geofences-version");
            GiftCertificatesVersion = e.Long("gift-certificates-version");
            UserDataVersion = e.Long("user-data-version");
        }

        /// <summary>
        /// &lt;parent-section id priority version image-url cards-count-to-show&gt; или
        /// &lt;child-section id priority version image-url parent-id need-to-show-image&gt;, внутри &lt;header-text/&gt;&lt;description/&gt;.
        /// </summary>
        private static Section Section(XElement e)
        {
            // Any element not named child-section becomes a ParentSection, including
            // parent-section. The two kinds differ in image type and size and in their trailing
            // arguments: a child gets parent-id and need-to-show-image, a parent gets
            // cards-count-to-show.
            var platform = LpBackend.Instance.PlatformConfiguration;
            if (e.Name == "child-section")
            {
                return new ChildSection(e.Int("id"), e.Int("priority"), e.GetCData("header-text"), e.GetCData("description"), e.Long("version"),
                    ModelParser.Image(e, LPImageType.ChildSection, platform.GetChildSectionHeaderImageSize()), e.Int("parent-id"),
                    e.Bool("need-to-show-image"));
            }
            return new ParentSection(e.Int("id"), e.Int("priority"), e.GetCData("header-text"), e.GetCData("description"), e.Long("version"),
                ModelParser.Image(e, LPImageType.ParentSection, platform.GetParentSectionHeaderImageSize()), e.Int("cards-count-to-show"));
        }

        /// <summary>
        /// &lt;message type="text-only|points-only|text-with-points|text-with-card|open-url|make-call|feedback-form" id
        /// expiration-timestamp points card-id url phone feedback-type ccid&gt;&lt;text/&gt;&lt;points-string/&gt;&lt;/message&gt;
        /// </summary>
        private static ServerMessage Message(XElement e)
        {
            // The expiration and id are shared by every message kind, and the text is used by all
            // kinds but points-only.
            string text = e.GetCData("text");
            long expirationTimestamp = e.Long("expiration-timestamp");
            long id = e.Long("id");
            string type = e.GetAttributeValue("type");
            // The type attribute picks the factory; for example, type open-url yields
            // CreateOpenUrl with the url attribute. text-with-card waits for its factory's task
            // through Result. Any unlisted type throws FormatException, which ends the whole
            // Parse.
            return type switch
            {
                "text-only" => ServerMessage.CreateTextOnly(text, expirationTimestamp, id),
                "points-only" => ServerMessage.CreatePointsOnly(e.Int("points"), e.GetCData("points-string"), expirationTimestamp, id),
                "text-with-points" => ServerMessage.CreateTextWithPoints(text, e.Int("points"), e.GetCData("points-string"), expirationTimestamp, id),
                "text-with-card" => ServerMessage.CreateTextWithCard(text, e.Int("card-id"), expirationTimestamp, id).Result,
                "open-url" => ServerMessage.CreateOpenUrl(text, e.GetAttributeValue("url"), expirationTimestamp, id),
                "make-call" => ServerMessage.CreateMakeCall(text, e.GetAttributeValue("phone"), expirationTimestamp, id),
                "feedback-form" => ServerMessage.CreateFeedbackForm(e.Enum<FeedbackType>("feedback-type"), text, expirationTimestamp,
                    e.Int("ccid"), id),
                _ => throw new FormatException("Unknown message type: " + type)
            };
        }
    }
}
