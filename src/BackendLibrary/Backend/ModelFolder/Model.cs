/*
 * Holds the app's persisted client state: device and client identity, partner data, loyalty cards,
 * shown and hidden cards, sections, pending card uses, social accounts and user preferences, all
 * serialized as a data contract. One static lock guards the card and section lists. Because C#
 * locks are reentrant, the public helpers can call each other while a lock is held. Cards reach
 * the screen through SectionsToView, which calls SortSections. SortSections rebuilds each
 * section's cards from the shown cards, may rerank the offers section, drops empty sections and
 * flattens parents and children into one list. The card setters report whether a stored loyalty
 * card changed and keep the image cache in step by deleting replaced images.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.Accounts;
using BackendLibrary.Backend;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
using BackendLibrary.Backend.ModelFolder.GiftCertificates;
using BackendLibrary.Backend.ModelFolder.Internal;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.CacheFolder;
using BackendLibrary.LogFolder;
using BackendLibrary.SocialNetworks;
using BackendLibrary.Utils.i18n;
using Frontend;
using Message = BackendLibrary.Backend.Utils.Messages.Message;

namespace BackendLibrary.Backend.ModelFolder
{
    // The KnownType list lets the data contract serializer resolve the concrete card, section,
    // interval and message types listed here when they appear inside members declared with a base
    // or object type.
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    [System.Runtime.Serialization.KnownType(typeof(GiftCertificateImage))]
    [System.Runtime.Serialization.KnownType(typeof(GiftCertificateItem))]
    [System.Runtime.Serialization.KnownType(typeof(PeriodInterval))]
    [System.Runtime.Serialization.KnownType(typeof(DaysOfWeekInterval))]
    [System.Runtime.Serialization.KnownType(typeof(Present))]
    [System.Runtime.Serialization.KnownType(typeof(PartnerContact))]
    [System.Runtime.Serialization.KnownType(typeof(Offer))]
    [System.Runtime.Serialization.KnownType(typeof(City))]
    [System.Runtime.Serialization.KnownType(typeof(District))]
    [System.Runtime.Serialization.KnownType(typeof(InviteFriendCard))]
    [System.Runtime.Serialization.KnownType(typeof(BonusCard))]
    [System.Runtime.Serialization.KnownType(typeof(MakeCallCard))]
    [System.Runtime.Serialization.KnownType(typeof(OpenUrlCard))]
    [System.Runtime.Serialization.KnownType(typeof(FollowGroupFacebookCard))]
    [System.Runtime.Serialization.KnownType(typeof(FollowGroupVkontakteCard))]
    [System.Runtime.Serialization.KnownType(typeof(AddReviewTripadvisorCard))]
    [System.Runtime.Serialization.KnownType(typeof(EnterPromoCodeCard))]
    [System.Runtime.Serialization.KnownType(typeof(DiscountCard))]
    [System.Runtime.Serialization.KnownType(typeof(PayWithPointsCard))]
    [System.Runtime.Serialization.KnownType(typeof(Pending))]
	[System.Runtime.Serialization.KnownType(typeof(Section))]
    [System.Runtime.Serialization.KnownType(typeof(AbstractSection))]
    [System.Runtime.Serialization.KnownType(typeof(AbstractCard))]
    [System.Runtime.Serialization.KnownType(typeof(Card))]
    [System.Runtime.Serialization.KnownType(typeof(Section))]
    [System.Runtime.Serialization.KnownType(typeof(MenuCategory))]
    [System.Runtime.Serialization.KnownType(typeof(ParentSection))]
    [System.Runtime.Serialization.KnownType(typeof(ChildSection))]
    [System.Runtime.Serialization.KnownType(typeof(PosOnMapCard))]
    [System.Runtime.Serialization.KnownType(typeof(Message))]
    [System.Runtime.Serialization.KnownType(typeof(ServerMessage))]
    [System.Runtime.Serialization.KnownType(typeof(ShowMenuCard))]
    [System.Runtime.Serialization.KnownType(typeof(ShowGiftCertificatesCard))]
    [System.Runtime.Serialization.KnownType(typeof(Menu))]
    [System.Runtime.Serialization.KnownType(typeof(PayBySmsCard))]
    [System.Runtime.Serialization.KnownType(typeof(ShowQRCodeCard))]
    [System.Runtime.Serialization.KnownType(typeof(InviteFriendPromoCode))]
    [System.Runtime.Serialization.KnownType(typeof(ShowFeedbackFormCard))]
    [System.Runtime.Serialization.KnownType(typeof(FormCard))]
    [System.Runtime.Serialization.KnownType(typeof(BillPaymentCard))]
    [System.Runtime.Serialization.KnownType(typeof(LogLevel))]
    public class Model
    {
        // Static, so every Model instance shares this one monitor. All list mutations,
        // SortSections and the AllCards and AllShownCards builders take it, and nested calls on
        // the same thread re-enter it without blocking.
        public static readonly object Lock = new object();

        [System.Runtime.Serialization.DataMember]
        public long GiftCertificateVersion = 1;

        // Sentinel kept in EnteredPromoCode until a code is entered; HasPromoCode and
        // ClearPromoCode compare against and restore this value.
        public const int NoPromoCodeEnteredYet = -1;

        [System.Runtime.Serialization.DataMember]
        public long FirstInstallTimestamp { get; set; }
        [System.Runtime.Serialization.DataMember]
        public long LastSyncTimestampServer { get; set; }
        [System.Runtime.Serialization.DataMember]
        public DateTime LastSyncTimestamp { get; set; }
        [System.Runtime.Serialization.DataMember]
        public long TimeDiffClientServer { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool WasDigitalCodeHintShown { get; set; }
        [System.Runtime.Serialization.DataMember]
        public long HintBonusCardOnMainScreenShownTimestamp { get; set; }
        [System.Runtime.Serialization.DataMember]
        public long HintGetPresentComixShownTimestamp { get; set; }
        [System.Runtime.Serialization.DataMember]
        public long HintUseBonusCardComixShownTimestamp { get; set; }
        [System.Runtime.Serialization.DataMember]
        public long BonusCardValidationScreenShownTimestamp { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int PublicId { get; set; }
        [System.Runtime.Serialization.DataMember]
        public long TextsVersion { get; set; }
        [System.Runtime.Serialization.DataMember]
        public long GeofenceVersion { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string DeviceToken { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string DeviceIdKeychain { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string DeviceIdSdAndroid { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string ClientId { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int WindowsPhoneFixedSectionId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public LogLevel LogLevel { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string SecurePointsAmount { get; set; }
        // Builds a new Phone from the two I18N default constants on every read, so callers never
        // share or mutate one instance.
        public BackendLibrary.Backend.ModelFolder.Cards.Phone DefaultTechSupportPhone => new BackendLibrary.Backend.ModelFolder.Cards.Phone(I18N.DEFAULT_TECH_SUPPORT_PHONE_TO_CALL, I18N.DEFAULT_TECH_SUPPORT_PHONE_TO_SHOW);

        // The balance is stored only as the string SecurePointsAmount, and every read runs it
        // through Crypto.LpDecryptInt.
        public int GetPointsAmount()
        {
            return Crypto.LpDecryptInt(SecurePointsAmount);
        }

        // Writes go through Crypto.LpEncryptInt, so SecurePointsAmount should only be set here and
        // read via GetPointsAmount.
        public void SetPointsAmount(int value)
        {
            SecurePointsAmount = Crypto.LpEncryptInt(value);
        }
        
        [System.Runtime.Serialization.DataMember]
        public bool IsFirstLaunchFromServer { get; set; }
        [System.Runtime.Serialization.DataMember]
        public PartnerInfo PartnerInfo { get; set; }
        [System.Runtime.Serialization.DataMember]
        public BonusCard BonusCard { get; set; }
        [System.Runtime.Serialization.DataMember]
        public DiscountCard DiscountCard { get; set; }
        [System.Runtime.Serialization.DataMember]
        public PayWithPointsCard PayWithPointsCard { get; set; }
        [System.Runtime.Serialization.DataMember]
        public List<Section> Sections { get; set; }
        [System.Runtime.Serialization.DataMember]
        public List<Card> HiddenCards { get; set; }
        [System.Runtime.Serialization.DataMember]
        public List<Card> ShownCards { get; set; }
        [System.Runtime.Serialization.DataMember]
        public List<string> Features { get; set; }
        [System.Runtime.Serialization.DataMember]
        public List<ServerMessage> Messages { get; set; }
        [System.Runtime.Serialization.DataMember]
        public List<District> Districts { get; set; }
        [System.Runtime.Serialization.DataMember]
        public List<City> Cities { get; set; }
        [System.Runtime.Serialization.DataMember]
        public List<Language> Languages { get; set; }
        [System.Runtime.Serialization.DataMember]
        public List<Pending> Pendings { get; set; }
        [System.Runtime.Serialization.DataMember]
        public List<FeedbackRecord> FeedbackRecords { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int StartPresentId { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string CantUseStartPresentReason { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool CanUseStartPresentNow { get; set; }
        [System.Runtime.Serialization.DataMember]
        public RateAppOnMarketAnswerType RateAppOnMarketAnswer { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool AskToLeaveMarketFeedback { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool SubscriptionToPush { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool IsSubscriptionToPushChanged { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool HasUnsentPersonalInfo { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool PromoCodeEnabled { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool AppleSubscriptionToPushStatus { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int EnteredPromoCode { get; set; }
        [System.Runtime.Serialization.DataMember]
        public InviteFriendPromoCode InviteFriendPromoCode { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string TextToEnterPromoCode { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string TextToAskPromoCode { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool NeedToAskFeedbackAfterBonuscardValidation { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool DoNotAskUserAboutPromoCodeAnymore { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool UserValidatedPresent { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool UserValidatedBonusCard { get; set; }
        [System.Runtime.Serialization.DataMember]
        public SocialAccount VkontakteAccount { get; set; }
        [System.Runtime.Serialization.DataMember]
        public SocialAccount FacebookAccount { get; set; }
        [System.Runtime.Serialization.DataMember]
        public SocialAccount TwitterAccount { get; set; }
        [System.Runtime.Serialization.DataMember]
        public SocialAccount OdnoklassnikiAccount { get; set; }
        [System.Runtime.Serialization.DataMember]
        public List<SocialPost> UserSocialPosts { get; set; }
        [System.Runtime.Serialization.DataMember]
        public Like UserLikeTripadvisor { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool MultiLanguage { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool MultiCity { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string TextToAskCity { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string TextToAskLanguage { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool IsEulaChecked { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int SelectedLanguageId { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int SelectedCityId { get; set; }
        [System.Runtime.Serialization.DataMember]
        public FeedbackMessage CurrentFeedbackMessage { get; set; }
        [System.Runtime.Serialization.DataMember]
        public Menu Menu { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int OffersSectionId { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int PresentsSecionId { get; set; }
        [System.Runtime.Serialization.DataMember]
        public List<ImageServer> ImageServers { get; set; }
        [System.Runtime.Serialization.DataMember]
        public List<GiftCertificateImage> GiftCertificateImages { get; set; }
        [System.Runtime.Serialization.DataMember]
        public List<GiftCertificateItem> GiftCertificateItems { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool HintIxteNixHintOnMainScreenShown { get; set; }
        [System.Runtime.Serialization.DataMember]
        public PhoneConfirmation PhoneConfirmation { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string PPServerAddress { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string UserDataServerAddress { get; set; }
        [System.Runtime.Serialization.DataMember]
        public long UserDataLastEditTimestamp { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int OpenUrlTriggerCardId { get; set; }
        // Excluded from binary serialization and, lacking DataMember, from the data contract too,
        // so it is empty after a reload.
        [System.NonSerialized]
        public PurchaseAmount PurchaseAmount;
        // Not persisted; it is rebuilt from Sections on every SectionsToView read and is null
        // until the first SortSections call.
        [System.NonSerialized]
        internal List<Section> SortedSections;

        // Sets the defaults for a fresh install. The data contract serializer does not run
        // constructors, so these defaults do not apply to a deserialized model.
        public Model()
        {
            PublicId = 0;
            TextToAskPromoCode = "";
            TextToEnterPromoCode = "";
            DeviceToken = "";
            ClientId = "";
            // Stores the encrypted form of zero, so GetPointsAmount works on a fresh model.
            SetPointsAmount(0);
            StartPresentId = 0;
            CurrentFeedbackMessage = null;

            LogLevel = LogLevel.Info;
            // Side effect on a static logger setting: each construction resets the minimum level
            // sent to the server to Error.
            LpLogger.MinLevelToServer = LogLevel.Error;
            AppleSubscriptionToPushStatus = true;
            HasUnsentPersonalInfo = false;
            IsSubscriptionToPushChanged = false;
            SubscriptionToPush = true;
            RateAppOnMarketAnswer = RateAppOnMarketAnswerType.Later;
            AskToLeaveMarketFeedback = false;
            DoNotAskUserAboutPromoCodeAnymore = false;

            // Every list used by the card and section helpers starts empty here, so they can call
            // Contains, Where and Add without null checks on a fresh model.
            HiddenCards = new List<Card>();
            ShownCards = new List<Card>();
            Pendings = new List<Pending>();
            Features = new List<string>();
            Messages = new List<ServerMessage>();
            Sections = new List<Section>();
            FeedbackRecords = new List<FeedbackRecord>();
            ImageServers = new List<ImageServer>();

            PromoCodeEnabled = false;
            // Starts as -1 so HasPromoCode returns false until a real code is stored.
            EnteredPromoCode = NoPromoCodeEnteredYet;
            UserValidatedBonusCard = false;
            UserValidatedPresent = false;

            // -1 matches no section id, so SortSections skips smart sorting until the server
            // assigns the offers section.
            OffersSectionId = -1;
            PresentsSecionId = -1;

            InviteFriendPromoCode = null;

            PendingsToValidateWithBonuscard = new List<Pending>();
            PendingsToValidateWithBonuscardCreationTimestamp = 0;
            TwitterAccount = new SocialAccount(SocialAccount.SocialNetworkType.Twitter);
            VkontakteAccount = new SocialAccount(SocialAccount.SocialNetworkType.Vkontakte);
            FacebookAccount = new SocialAccount(SocialAccount.SocialNetworkType.Facebook);
            UserSocialPosts = new List<SocialPost>();

            GiftCertificateImages = new List<GiftCertificateImage>();
            GiftCertificateItems = new List<GiftCertificateItem>();
            OpenUrlTriggerCardId = 0;
        }

        // Returns false for a null model, an empty ClientId or a PublicId of zero or less, saving
        // one error crash log per failed check. A newly constructed model has PublicId 0 and
        // ClientId "", so it fails until both are filled in.
        public static bool IsModelCorrect(Model model)
        {
            if (model == null)
            {
                CrashlogsCache.SaveCrashLogs(new Log(LogLevel.Error, "Empty model detected"));
                return false;
            }

            if (string.IsNullOrEmpty(model.ClientId))
            {
                CrashlogsCache.SaveCrashLogs(new Log(LogLevel.Error, "Empty clientId detected"));
                return false;
            }

            if (model.PublicId <= 0)
            {
                CrashlogsCache.SaveCrashLogs(new Log(LogLevel.Error, "Empty publicId detected"));
                return false;
            }

            return true;
        }

        // Exact, case-sensitive membership test against the server feature list; SortSections uses
        // it with "disable-offers-smart-sort".
        public bool IsFeatureActive(string feature)
        {
            return Features.Contains(feature);
        }

        public bool ShouldAskLanguage()
        {
            return MultiLanguage;
        }

        public bool ShouldAskCity()
        {
            return MultiCity;
        }

        // Under the shared lock, decides whether the personal-info form may be considered
        // complete.
        public bool AllPersonalInfoEntered()
        {
            lock (Lock)
            {
                // A missing PartnerInfo is treated as a broken model. It clears cache files (only
                // the first flag is set) and triggers a wipe with a restart message before
                // reporting incomplete.
                if (PartnerInfo == null)
                {
                    LpLogger.LOG_E("No PartnerInfo in model while entering personal info");
                    FailEventsHandler.DeleteFilesInCache(true, false, false, false, false, false, false);
                    FailEventsHandler.OnWipeWithRestartMessage();
                    return false;
                }

                // A null or empty question list means there is nothing to answer, so the result is
                // true.
                if (PartnerInfo.Questions == null || PartnerInfo.Questions.Count == 0)
                {
                    LpLogger.LOG_W("No questions at PartnerInfo Questions");
                    return true;
                }

                // Incomplete only if some non-null question is required, has no EnteredAnswer and
                // is not a TextOnly question, which takes no input. Example: one required Combobox
                // left unanswered gives false.
                return !PartnerInfo.Questions.Any(
                        question =>
                        question != null && question.Required && question.EnteredAnswer == null &&
                        !(question.Type == QuestionType.TextOnly));
            }
        }

        // Works on the engine's current model, not on this instance, and needs no instance because
        // it is static.
        public static void ApplyEnteredAnswers(List<EnteredAnswer> enteredAnswers)
        {
            lock (Lock)
            {
                // With no questions there is nothing to attach answers to, so the method logs a
                // warning and leaves the answers unused.
                if (Engine.Instance.Model.PartnerInfo == null || Engine.Instance.Model.PartnerInfo.Questions == null ||
                    Engine.Instance.Model.PartnerInfo.Questions.Count == 0)
                {
                    LpLogger.LOG_W("No questions to apply answers");
                    return;
                }

                foreach (Question question in Engine.Instance.Model.PartnerInfo.Questions)
                {
                    if (question == null)
                        continue;

                    // Only the first answer with a matching QuestionId is applied. Questions with
                    // no match keep their previous EnteredAnswer.
                    foreach (EnteredAnswer answer in enteredAnswers.Where((enteredAnswer) => enteredAnswer.QuestionId == question.Id))
                    {
                        question.EnteredAnswer = answer;
                        break;
                    }
                }
            }
        }

        // Unlike ApplyEnteredAnswers, this works on a caller-supplied question list and resets
        // every answer first.
        public static void ApplyDeliveryEnteredAnswers(List<EnteredAnswer> enteredAnswers, List<Question> questions)
        {
            lock (Lock)
            {
                foreach (Question question in questions)
                {
                    // Cleared first, so a question without a matching answer ends up unanswered
                    // instead of keeping a stale value.
                    question.EnteredAnswer = null;
                    foreach (EnteredAnswer answer in enteredAnswers.Where((enteredAnswer) => enteredAnswer.QuestionId == question.Id))
                    {
                        question.EnteredAnswer = answer;
                        break;
                    }
                }
            }
        }

        // Rebuilds the display order under the lock, from per-section card lists to the flat
        // SortedSections list.
        public void SortSections()
        {
            lock (Lock)
            {
                // Null sections come from the server list and would break the Id and Cards
                // accesses below.
                Sections.RemoveAll((section) => section == null);

                foreach (Section section in Sections)
                {
                    // Each call rebuilds Cards from scratch, so cards moved or removed since the
                    // last sort disappear from their old section.
                    section.Cards = new List<AbstractCard>();

                    // Uses AllShownCards, so the bonus, discount and pay-with-points cards are
                    // placed by SectionId like ordinary shown cards. Hidden cards never appear.
                    foreach (Card card in AllShownCards.Where(card => card.SectionId == section.Id))
                    {
                        // API level checks: map cards are dropped below level 8, Facebook follow
                        // cards below level 9, and map cards on BlackBerry. Each dropped card only
                        // produces a warning.
                        if (card is PosOnMapCard && (int)Android.OS.Build.VERSION.SdkInt < 8)
                        {
                            LpLogger.LOG_W("Android doesn't support maps on versions lower than Froyo (2.2).");
                        }
                        else if (card is FollowGroupFacebookCard && (int)Android.OS.Build.VERSION.SdkInt < 9)
                        {
                            LpLogger.LOG_W("Android doesn't support LikeFacebook on versions lower than Froyo (2.3).");
                        }
                        else if (card is PosOnMapCard && LpBackend.Instance.IsBlackBerry())
                        {
                            LpLogger.LOG_W("Blackberry doesn't support google maps");
                        }
                        else
                        {
                            section.Cards.Add(card);
                        }
                    }

                    // Priority order here is also the starting position used by
                    // SmartCardsInSectionSort, whose PriorityWeight term depends on each card's
                    // index.
                    section.Cards.Sort(AbstractCard.PriorityComparator);
                }

                // Child sections were filled in the loop above, so their Cards counts are already
                // current when matched to parents here.
                List<ParentSection> parentSections = new List<ParentSection>();
                foreach (ParentSection parentSection in Sections.OfType<ParentSection>())
                {
                    // The child list is rebuilt on every sort. Children with no cards are never
                    // attached, and a child whose ParentId matches no parent is left out of the
                    // result.
                    parentSection.ChildSections = new List<ChildSection>();
                    foreach (ChildSection childSection in Sections.OfType<ChildSection>())
                    {
                        if (childSection.ParentId == parentSection.Id && childSection.Cards.Count != 0)
                        {
                            parentSection.ChildSections.Add(childSection);
                        }
                    }
                    // Children keep the section priority order and are emitted right after their
                    // parent in SortedSections.
                    parentSection.ChildSections.Sort(AbstractSection.PriorityComparator);

                    //MainScreen card sorting method using weights from the server
                    if (parentSection.Id == OffersSectionId && !IsFeatureActive("disable-offers-smart-sort"))
                    {
                        // Applied only to the parent section whose Id equals OffersSectionId, and
                        // skipped when the server sends the disable-offers-smart-sort feature. It
                        // reads CardsCountToShow before the assignment further down, so it sees
                        // the value from the previous pass.
                        SmartCardsInSectionSort(parentSection);
                    }
                    parentSections.Add(parentSection);
                }
                // Parent order is decided here, before empty ones are removed.
                parentSections.Sort(AbstractSection.PriorityComparator);

                // Removes children without cards and parents left with neither children nor cards,
                // so they never reach SortedSections.
                FilterSections(parentSections);

                // A fresh list each time, so callers holding an earlier SectionsToView result keep
                // an unchanged snapshot.
                SortedSections = new List<Section>();
                foreach (ParentSection parentSection in parentSections)
                {
                    // A parent with children shows all of its own cards. Otherwise the server's
                    // ServerCardsCountToShow limits how many are shown.
                    if (parentSection.ChildSections.Count > 0)
                    {
                        parentSection.CardsCountToShow = parentSection.Cards.Count;
                    }
                    else
                    {
                        parentSection.CardsCountToShow = parentSection.ServerCardsCountToShow;
                    }
                    SortedSections.Add(parentSection);
                    // Flattened layout: each parent comes first, then its children. For example,
                    // P1, C1a, C1b, P2.
                    SortedSections.AddRange(parentSection.ChildSections.Cast<Section>());
                }

                // Image loading is scheduled after every rebuild, so each SectionsToView read
                // queues a main-screen image load.
                Engine.ScheduleLoadMainScreenImages();
            }
        }

        // Ranks the cards of one section with server-supplied weights from PartnerInfo, then
        // resorts them with MainScreenComparator. Exceptions are logged as warnings and swallowed,
        // so SortSections carries on with whatever order and ranks were reached.
        public void SmartCardsInSectionSort(ParentSection section)
        {
            try
            {
                // Only Card instances are ranked. Other AbstractCard entries keep their rank and
                // get no index term.
                for (int i = 0; i < section.Cards.Count; i++)
                {
                    var card = section.Cards[i];
                    if (card is Card)
                    {
                        // The rank is recomputed from zero on each call, so weights never
                        // accumulate across sorts.
                        card.MainScreenRank = 0;
                        if (card is Offer)
                        {
                            Offer offer = card as Offer;
                            // 3 * 24 * 3600 * 1000 = 259,200,000 ms, which fits in an int.
                            const int millisecondsIn72Hours = 3 * 24 * 3600 * 1000;

                            // A zero ExpirationTimestamp means the offer has no expiry and never
                            // gets the expiring bonus. Otherwise the weight is added when expiry
                            // is less than 72 hours after the server-corrected now, including
                            // offers that have already expired.
                            if (offer.ExpirationTimestamp != 0 && offer.ExpirationTimestamp < (LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow) + millisecondsIn72Hours))
                            {
                                card.MainScreenRank += 1 * PartnerInfo.ExpirationTimestampIsComingWeight;
                            }

                            // One weight is added if either a call or an open-URL button is
                            // present, not one per button.
                            if (offer.CallButtonOffer != null || offer.OpenUrlButtonOffer != null )
                            {
                                card.MainScreenRank += 1 * PartnerInfo.HavingCtaButtonWeight;   
                            }
                        }
                        if(card is Coupon)
                        {
                            Coupon coupon = card as Coupon;
                            if(coupon.WasUsedInMessageWithCard)
                            {
                                card.MainScreenRank += 1 * PartnerInfo.CardWasUsedInMessageWeight;
                            }

                            const int millisecondsIn30Minutes = 30 * 60 * 1000;

                            // If the counter was bumped within the last 30 minutes, one view is
                            // subtracted. Example: counter 3 bumped 10 minutes ago counts as 2.
                            // Bumped 45 minutes ago, it counts as 3.
                            var shownOnMainScreenCounter = LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow) > coupon.ShownOnMainScreenCounterLastIncrementTimestamp + millisecondsIn30Minutes ? coupon.ShownOnMainScreenCounter : coupon.ShownOnMainScreenCounter - 1;

                            // The view count scales its weight linearly, so a negative
                            // ShownOnMainScreenCounterWeight pushes often-shown coupons down.
                            card.MainScreenRank += shownOnMainScreenCounter * PartnerInfo.ShownOnMainScreenCounterWeight;
                            
                            if (coupon.WasOpened)
                            {
                                card.MainScreenRank += 1 * PartnerInfo.WasOpenedWeight;
                            }

                            // Only PeriodInterval periods affect the rank; other interval types
                            // such as DaysOfWeekInterval add nothing here.
                            if (coupon.ActualPeriod is PeriodInterval)
                            {
                                PeriodInterval actualPeriod = coupon.ActualPeriod as PeriodInterval;
                                var correctedCurrentTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow);
                                const int millisecondsIn48Hours = 2 * 24 * 3600 * 1000;
                                var timeBeforeActivityBegins = actualPeriod.BeginTimestamp - millisecondsIn48Hours;

                                // Inside the 48 hours before the period begins, 30% of the weight
                                // is added flat and up to 70% more grows linearly. Example: 12
                                // hours before begin, comingWeight = 36/48 = 0.75. With a weight
                                // of 100 that adds 30 + (int)52.5 = 82.
                                if (timeBeforeActivityBegins < correctedCurrentTimestamp && correctedCurrentTimestamp < actualPeriod.BeginTimestamp)
                                {
                                    double comingWeight = (double)(correctedCurrentTimestamp - timeBeforeActivityBegins) / millisecondsIn48Hours;
                                    card.MainScreenRank += (int)(0.3 * PartnerInfo.ActivityTimeIsComingWeight);
                                    card.MainScreenRank += (int)(comingWeight * 0.7 * PartnerInfo.ActivityTimeIsComingWeight);
                                }
                                // Both comparisons are strict, so the exact begin and end
                                // milliseconds earn neither the coming nor the now weight.
                                if (actualPeriod.BeginTimestamp < correctedCurrentTimestamp &&  correctedCurrentTimestamp < actualPeriod.EndTimestamp)
                                {
                                    card.MainScreenRank += 1 * PartnerInfo.ActivityTimeIsNowWeight;
                                }
                            }
                        }
                        // The position from the earlier priority sort is blended in. With
                        // PriorityWeight 10, the card at index 4 gains 40.
                        card.MainScreenRank += i * PartnerInfo.PriorityWeight;
                    }
                }

                // The final order is whatever MainScreenComparator does with MainScreenRank.
                section.Cards.Sort(AbstractCard.MainScreenComparator);

                // Only the cards that will actually be visible are logged and counted. With
                // children present that is all cards, matching the CardsCountToShow rule in
                // SortSections.
                var cardsCount = Math.Min(section.CardsCountToShow, section.Cards.Count);
                if (section.ChildSections.Count > 0)
                {
                    cardsCount = section.Cards.Count;
                }
                var sortedIds = new StringBuilder();
                for (int i = 0; i < cardsCount; i++)
                {
                    var card = section.Cards[i];
                    sortedIds.Append("[" + card.Id + "] " + card.PreviewText + " (" + card.MainScreenRank + ")" + "\n");
                    if (card is Coupon)
                    {
                        var coupon = card as Coupon;
                        const int millisecondsIn30Minutes = 30 * 60 * 1000;

                        // The counter rises at most once per 30 minutes per coupon, so repeated
                        // sorts do not inflate it. Each rise triggers an immediate model save.
                        if (LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow) > coupon.ShownOnMainScreenCounterLastIncrementTimestamp + millisecondsIn30Minutes)
                        {
                            coupon.ShownOnMainScreenCounter++;
                            coupon.ShownOnMainScreenCounterLastIncrementTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow);
                            Engine.ScheduleSaveModelImmediately();
                        }
                    }
                }
                LpLogger.LOG_I("On main screen will shown: \n" + sortedIds);
            }
            catch (Exception e)
            {
                LpLogger.LOG_W("Exception in SmartCardsInSectionSort", e);
            }
        }

        // Every read reruns the full SortSections pass under the lock and returns the newly built
        // list.
        public List<Section> SectionsToView
        {
            get
            {
                lock (Lock)
                {
                    SortSections();
                    return SortedSections;
                }
            }
        }

        // Walks both lists backwards so removing an entry does not shift the indices still to be
        // visited.
        private static void FilterSections(List<ParentSection> parentSections)
        {
            lock(Lock)
            {
                try
                {
                    for (int parentSectionIndex = parentSections.Count - 1; parentSectionIndex >= 0; parentSectionIndex--)
                    {
                        ParentSection parentSection = parentSections[parentSectionIndex];
                        for (int childSectionIndex = parentSection.ChildSections.Count - 1; childSectionIndex >= 0; childSectionIndex--)
                        {
                            ChildSection childSection = parentSection.ChildSections[childSectionIndex];
                            if (childSection.Cards.Count == 0)
                            {
                                parentSection.ChildSections.Remove(childSection);
                            }
                        }
                        // A parent survives if it keeps at least one child or one card of its own.
                        if (parentSection.ChildSections.Count == 0 && parentSection.Cards.Count == 0)
                        {
                            parentSections.Remove(parentSection);
                        }
                    }
                }
                catch (Exception exc)
                {
                    LpLogger.LOG_W("Cant filter empty sections", exc);
                }
            }
        }

        // Returns true for a section that would count as empty under the FilterSections rules: a
        // parent with no children and no cards, or any other section with no cards.
        private static bool SectionsFilterCondition(Section section)
        {
            if (section is ParentSection)
            {
                return (section as ParentSection).ChildSections.Count == 0 && section.Cards.Count == 0;
            }
            return section.Cards.Count == 0;
        }

        // Returns PartnerInfo.Questions itself, sorted in place, not a copy, so callers see and
        // share the stored list. A missing PartnerInfo or question list yields a new empty list.
        public List<Question> GetSortedPersonalInfoQuestions()
        {
            if (PartnerInfo == null || PartnerInfo.Questions == null)
            {
                LpLogger.LOG_W("Empty partner info or questions list");
                return new List<Question>();
            }

            PartnerInfo.Questions.Sort(Question.PriorityComparator);
            foreach (var question in PartnerInfo.Questions)
            {
                if (question.Type == QuestionType.Combobox)
                {
                    // Only Combobox questions have their answer options reordered, using the same
                    // priority comparator.
                    question.Answers.Sort(Question.PriorityComparator);
                }
            }
            return PartnerInfo.Questions;
        }

        // Shown cards, including the three loyalty cards, followed by this model's hidden cards.
        public List<Card> AllCards
        {
            get
            {
                lock(Lock)
                {
                    List<Card> allCards = AllShownCards;
                    // Safe to append to because AllShownCards returns a new list, so ShownCards
                    // itself is not changed.
                    allCards.AddRange(HiddenCards);
                    return allCards;
                }
            }
        }

        // Reads through Engine.Instance.Model rather than this instance, so it reflects the
        // engine's current model even when called on another Model.
        public List<Card> AllShownCards
        {
            get
            {
                lock(Lock)
                {
                    // ToList copies, so callers can modify the result without touching ShownCards.
                    List<Card> allShownCards = Engine.Instance.Model.ShownCards.ToList();
                    if (Engine.Instance.Model.BonusCard != null)
                    {
                        allShownCards.Add(Engine.Instance.Model.BonusCard);
                    }

                    if (Engine.Instance.Model.DiscountCard != null)
                    {
                        allShownCards.Add(Engine.Instance.Model.DiscountCard);
                    }

                    if (Engine.Instance.Model.PayWithPointsCard != null)
                    {
                        allShownCards.Add(Engine.Instance.Model.PayWithPointsCard);
                    }
                    // A null entry in ShownCards is dropped here as well, so consumers can read
                    // card fields without null checks.
                    allShownCards.RemoveAll(card => card == null);
                    return allShownCards;
                }
            }
        }

        public Card GetCardFromHidden(int cardIdToGet)
        {
            return GetCardFromList(HiddenCards, cardIdToGet);
        }

        public Card GetCardFromShown(int cardIdToGet)
        {
            return GetCardFromList(ShownCards, cardIdToGet);
        }

        // Looks in shown and hidden cards first. If nothing is found, it falls back to the menu,
        // where only Coupon and Offer items yield a card, via their Coupon property.
        public Card GetCard(int cardId)
        {
            var card = GetCardFromList(AllCards, cardId);
            if (card == null && Menu != null)
            {
                var menuCard = Menu.FindMenuItemById(cardId);
                if (menuCard != null)
                {
                    if (menuCard.MenuCardType == MenuCardType.Coupon || menuCard.MenuCardType == MenuCardType.Offer)
                    {
                        card = menuCard.Coupon;
                    }
                }
            }
            return card;
        }

        // StartPresentId starts at 0, so this returns null unless a card with Id 0 exists or the
        // id has been set.
        public Card GetStartPresent()
        {
            return GetCardFromList(AllCards, StartPresentId);
        }

        // Returns the first card with the id, or null. Null entries in the list would throw on
        // card.Id.
        private Card GetCardFromList(List<Card> cards, int cardId)
        {
            lock(Lock)
            {
                return cards.FirstOrDefault(card => card.Id == cardId);
            }
        }

        public void AddCardToShown(Card card)
        {
            AddCardToList(ShownCards, card);
        }

        public void AddCardToHidden(Card card)
        {
            AddCardToList(HiddenCards, card);
        }

        // The duplicate check uses List.Contains, which compares with Equals. It runs before the
        // null check, and a null card is then logged and not added.
        private static void AddCardToList(List<Card> cards, Card card)
        {
            lock(Lock)
            {
                if (cards.Contains(card))
                {
                    LpLogger.LOG_E("Cant add card in the model! Card with card id = " + card.Id + " already exists.");
                    return;
                }

                if (card == null)
                {
                    LpLogger.LOG_E("Cant add NULL card");
                    return;
                }

                cards.Add(card);
            }
        }

        public void UpdateCardInHidden(Card card)
        {
            UpdateCardInList(HiddenCards, card);
        }

        public void UpdateCardInShown(Card card)
        {
            UpdateCardInList(ShownCards, card);
        }

        // Replaces by Id: deletes the old card's big and preview images from the cache, removes it
        // and appends the new card at the end, which changes the list order. It throws if no card
        // has that id.
        private static void UpdateCardInList(List<Card> cards, Card newCard)
        {
            lock(Lock)
            {
                foreach (Card oldCard in cards.Where(card => card.Id == newCard.Id))
                {
                    LpLogger.LOG_I("Updating card: " + oldCard.Id);

                    ImagesCache.DeleteImage(oldCard.BigImage);
                    ImagesCache.DeleteImage(oldCard.PreviewImage);

                    cards.Remove(oldCard);
                    // Returning right after the change avoids continuing the enumeration over the
                    // modified list, which would throw.
                    cards.Add(newCard);
                    return;
                }
                throw new Exception("Cant update card in the model! No card with card id = " + newCard.Id);
            }
        }

        public void RemoveCardFromHidden(int cardIdToRemove)
        {
            RemoveCardFromList(HiddenCards, cardIdToRemove);
        }

        public void RemoveCardFromShown(int cardIdToRemove)
        {
            RemoveCardFromList(ShownCards, cardIdToRemove);
        }

        // Removes the first card with the id and deletes its two images. If none matches, it only
        // logs an error, unlike UpdateCardInList, which throws.
        private static void RemoveCardFromList(List<Card> cards, int cardIdToRemove)
        {
            lock(Lock)
            {
                foreach (Card cardToRemove in cards.Where(card => card.Id == cardIdToRemove))
                {
                    ImagesCache.DeleteImage(cardToRemove.BigImage);
                    ImagesCache.DeleteImage(cardToRemove.PreviewImage);
                    cards.Remove(cardToRemove);
                    return;
                }
            }
            LpLogger.LOG_E("Cant remove card from model! No card with card id = " + cardIdToRemove);
        }

        // Moves a card whose id is currently hidden into the shown list. Nothing happens if it is
        // not hidden.
        public void MoveCardFromHiddenToShown(Card card)
        {
            lock(Lock)
            {
                Card hiddenCard = GetCardFromHidden(card.Id);
                // Looked up before the removal below; afterwards the id could only be found in the
                // menu. This returns the model's stored instance, not the argument.
                Card cardFromMenu = Engine.Instance.Model.GetCard(card.Id);
                
                if (hiddenCard == null)
                {
                    LpLogger.LOG_E("Cant find hidden card in the model! No card with card id = " + card.Id);
                    return;
                }
                RemoveCardFromHidden(card.Id);
                
                // The passed card's ValidationInfo is copied onto the stored Present before it is
                // re-added.
                if (cardFromMenu is Present)
                {
                    (cardFromMenu as Present).ValidationInfo = (card as Present).ValidationInfo;
                }
                // The removal above already deleted this card's big and preview images from the
                // image cache.
                AddCardToShown(cardFromMenu);                
            }
        }

        public void MoveCardFromShownToHidden(Card card)
        {
            lock(Lock)
            {
                Card shownCard = GetCardFromShown(card.Id);
                Card cardFromMenu = Engine.Instance.Model.GetCard(card.Id);
                
                if (shownCard == null)
                {
                    LpLogger.LOG_E("Cant find shown card in the model! No card with card id = " + card.Id);
                    return;
                }
                RemoveCardFromShown(card.Id);

                if (cardFromMenu is Present)
                {
                    (cardFromMenu as Present).ValidationInfo = (card as Present).ValidationInfo;
                }
                AddCardToHidden(cardFromMenu);
            }
        }

        // Returns true when the stored bonus card changed. Both null gives false; no stored card
        // stores the new one and gives true. The same Version only refreshes validation codes and
        // gives false. A new version deletes the old preview, schedules the new one and gives
        // true, and null clears the stored card and also gives true.
        public bool SetBonusCard(BonusCard bonusCard)
        {
            lock(Lock)
            {
                if (BonusCard == null && bonusCard == null)
                {
                    return false;
                }
                if (BonusCard == null)
                {
                    BonusCard = bonusCard;
                    return true;
                }
                if (bonusCard != null)
                {
                    if (bonusCard.Version == BonusCard.Version)
                    {
                        // Same version: the stored card object is kept and only its codes are
                        // refreshed, minus any already used by pending card uses.
                        BonusCard.ValidationInfos = bonusCard.ValidationInfos;
                        RemoveUsedInPendingsValidationCodes(BonusCard);
                        return false;
                    }
                    ImagesCache.DeleteImage(BonusCard.PreviewImage);
                    Engine.ScheduleHighPriorityLoadLpImage(bonusCard.PreviewImage);
                }
                BonusCard = bonusCard;
            }
            return true;
        }

        // Same rules and return values as SetBonusCard, applied to the discount card.
        public bool SetDiscountCard(DiscountCard discountCard)
        {
            lock(Lock)
            {
                if (DiscountCard == null && discountCard == null)
                {
                    return false;
                }
                if (DiscountCard == null)
                {
                    DiscountCard = discountCard;
                    return true;
                }
                if (discountCard != null)
                {
                    if (discountCard.Version == DiscountCard.Version)
                    {
                        DiscountCard.ValidationInfos = discountCard.ValidationInfos;
                        RemoveUsedInPendingsValidationCodes(DiscountCard);
                        return false;
                    }
                    ImagesCache.DeleteImage(DiscountCard.PreviewImage);
                    Engine.ScheduleHighPriorityLoadLpImage(discountCard.PreviewImage);
                }
                DiscountCard = discountCard;
            }
            return true;
        }

        // Same rules and return values as SetBonusCard, applied to the pay-with-points card.
        public bool SetPayWithPointsCard(PayWithPointsCard payWithPointsCard)
        {
            lock(Lock)
            {
                if (PayWithPointsCard == null && payWithPointsCard == null)
                {
                    return false;
                }
                if (PayWithPointsCard == null)
                {
                    PayWithPointsCard = payWithPointsCard;
                    return true;
                }
                if (payWithPointsCard != null)
                {
                    if (payWithPointsCard.Version == PayWithPointsCard.Version)
                    {
                        PayWithPointsCard.ValidationInfos = payWithPointsCard.ValidationInfos;
                        RemoveUsedInPendingsValidationCodes(PayWithPointsCard);
                        return false;
                    }
                    ImagesCache.DeleteImage(PayWithPointsCard.PreviewImage);
                    Engine.ScheduleHighPriorityLoadLpImage(payWithPointsCard.PreviewImage);
                }
                PayWithPointsCard = payWithPointsCard;
            }
            return true;
        }

        // Throws on a duplicate (by Equals) or a null section, unlike the card helpers, which only
        // log.
        public void AddSection(Section section)
        {
            lock(Lock)
            {
                if (Sections.Contains(section))
                {
                    throw new Exception("Can't add section to the model! " + section + " already exists.");
                }

                if (section == null)
                {
                    throw new Exception("Can't add NULL section");
                }

                Sections.Add(section);
            }
        }

        // Replace by id: the old section's header image is deleted and the new section goes to the
        // end of Sections. If no section had the id, this just adds it.
        public void UpdateSection(Section sectionToUpdate)
        {
            RemoveSection(sectionToUpdate.Id);
            AddSection(sectionToUpdate);
        }

        public void RemoveSection(int sectionIdToDelete)
        {
            lock(Lock)
            {
                foreach (Section section in Sections.Where(section => section.Id == sectionIdToDelete))
                {
                    ImagesCache.DeleteImage(section.HeaderImage);
                    Sections.Remove(section);
                    // Stops after the first match, so at most one section is removed and the
                    // enumeration is not continued after the change.
                    break;//we can do it because Id is always unique
                }
            }
        }

        // True once EnteredPromoCode differs from the -1 sentinel.
        public bool HasPromoCode()
        {
            return EnteredPromoCode != NoPromoCodeEnteredYet;
        }

        public void ClearPromoCode()
        {
            EnteredPromoCode = NoPromoCodeEnteredYet;
        }

        // Each server response removes at most one pending entry, matched on card id and on the
        // client use timestamp equal to the response's ClientTimeStamp. Responses with no match
        // are ignored.
        public void ApplyPendingResponses(List<PendingResponse> pendingResponses)
        {
            lock(Lock)
            {
                foreach (PendingResponse pendingResponse in pendingResponses)
                {
                    // ToList takes a snapshot, so removing from Pendings does not disturb the
                    // enumeration.
                    foreach (Pending pending in Pendings.Where(pending => pending.CardId == pendingResponse.CardId && pending.UseTimestamp == pendingResponse.ClientTimeStamp).ToList())
                    {
                        Pendings.Remove(pending);
                        break;
                    }
                }
            }
        }

        // Strips from the card every validation code that equals the ValidationInfo of some
        // pending use, so a code already spent locally is not offered again before the server
        // confirms it.
        public void RemoveUsedInPendingsValidationCodes(LoyaltyCard loyaltyCard)
        {
            lock(Lock)
            {
                var newPendings = new List<Pending>(Pendings);
                // The loop runs over a copy so codes can be removed from the card's own list while
                // iterating.
                foreach (ValidationInformation validationInformation in new List<ValidationInformation>(loyaltyCard.ValidationInfos))
                {
                    if (newPendings.Any(pending => validationInformation.Equals(pending.ValidationInfo)))
                    {
                        loyaltyCard.ValidationInfos.Remove(validationInformation);
                    }
                }
            }
        }

        // Builds a multi-line diagnostic dump: timestamps, persistence and build info, device
        // accounts, social login state and ids, client id and decrypted points.
        public override string ToString()
        {
            lock(Lock)
            {
                var result = new StringBuilder();

                result.AppendLine("======================= CURRENT MODEL =======================");
                result.AppendLine("CorrectedCurrentTimestamp: " + LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow));

                result.AppendLine("==================== PERSISTENCE FIELDS ====================");
                result.AppendLine(" - PartnerId: " + Engine.Instance.PersistenceFields.PartnerId);
                result.AppendLine(" - Server: " + Engine.Instance.PersistenceFields.ServerUrl);
                result.AppendLine(" - Build: " + LpBackend.Instance.PlatformConfiguration.BuildVersion);
                result.AppendLine(" - ApplicationVersion: " + LpBackend.Instance.PlatformConfiguration.ApplicationVersion);

                result.AppendLine("==================== ANDROID FIELDS ====================");
                // Any failure while listing device accounts is swallowed, so the dump is produced
                // without that block.
                try
                {
                    foreach (var acc in AccountManager.Get(LpFrontend.Context).GetAccounts())
                    {
                        result.AppendLine(" - " + acc.Type + ": " + acc.Name);

                    }
                }
                catch (Exception)
                {
                    // ignored
                }


                result.AppendLine("==================== MODEL FIELDS ====================");
                result.AppendLine(" - PublicId: " + PublicId);

                result.AppendLine(" - IsLoggedIn (Facebook): " + LpBackend.Instance.IsLoggedIn(SocialAccount.SocialNetworkType.Facebook));
                if (LpBackend.Instance.IsLoggedIn(SocialAccount.SocialNetworkType.Facebook))
                {
                    result.AppendLine(" - Facebook account id: " + FacebookAccount.Id);
                }
                result.AppendLine(" - IsLoggedIn (Vkontakte): " + LpBackend.Instance.IsLoggedIn(SocialAccount.SocialNetworkType.Vkontakte));
                if (LpBackend.Instance.IsLoggedIn(SocialAccount.SocialNetworkType.Vkontakte))
                {
                    result.AppendLine(" - Vkontakte account id: " + VkontakteAccount.Id);
                }
                result.AppendLine(" - IsLoggedIn (Twitter): " + LpBackend.Instance.IsLoggedIn(SocialAccount.SocialNetworkType.Twitter));
                if (LpBackend.Instance.IsLoggedIn(SocialAccount.SocialNetworkType.Twitter))
                {
                    result.AppendLine(" - Twitter account id: " + TwitterAccount.Id);
                }
                result.AppendLine(" - IsLoggedIn (Odnoklassniki): " + LpBackend.Instance.IsLoggedIn(SocialAccount.SocialNetworkType.Odnoklassniki));

                result.AppendLine(" - ClientId: " + ClientId);

                result.AppendLine(" - PointsAmount: " + GetPointsAmount());


                result.AppendLine("===================== END MODEL =====================");

                return result.ToString();
            }
        }

        // Persisted together with its creation timestamp; the constructor starts it empty with
        // timestamp 0.
        [System.Runtime.Serialization.DataMember]
        public List<Pending> PendingsToValidateWithBonuscard { set; get; }
        [System.Runtime.Serialization.DataMember]
        public long PendingsToValidateWithBonuscardCreationTimestamp { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string TimeZoneOffset { get; set; }

        // Parses TimeZoneOffset such as "UTC+03:30" into milliseconds. Example: "03:30" gives
        // (3*60+30)*60*1000 = 12,600,000. A null offset or a value without a colon throws.
        public long GetTimeZoneOffsetMillis()
        {
            string timeZoneOffsetNoUtc = TimeZoneOffset.Replace("UTC", "").Replace("+", "");
            // Convert.ToInt32 keeps a leading minus, so "-05" gives -5 hours.
            int hours = Convert.ToInt32(timeZoneOffsetNoUtc.Split(':')[0]);
            int minutes = Convert.ToInt32(timeZoneOffsetNoUtc.Split(':')[1]);
            // The minutes take the sign of the hours. "UTC-05:30" gives hours -5 and minutes -30,
            // so ((-300)-30)*60000 = -19,800,000.
            if (timeZoneOffsetNoUtc.TrimStart().StartsWith("-"))
            {
                minutes = -minutes;
            }
            return ((hours * 60) + minutes) * 60 * 1000; //in millis
        }
    }
}
