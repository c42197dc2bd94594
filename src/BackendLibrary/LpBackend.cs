/*
 * Single facade between the platform screens and the engine. Initialize creates the one instance
 * with the frontend and the platform configuration and then initializes the engine, so Instance is
 * only usable after that call. The read-only properties pass straight through to the engine's
 * current model or persistence fields. The screen handlers change the model, schedule saves, syncs
 * or server tasks on the engine, and tell the frontend which screen or message to show. Most
 * handlers that start a server task show the loading indicator first.
 */
using System.Collections.Generic;
using System.Linq;
using BackendLibrary.Backend;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ExternalIntegration.CheckClientExistence;
using BackendLibrary.Backend.ExternalIntegration.RegisterNewClient;
using BackendLibrary.Backend.ExternalIntegration.SmsCodeRequest;
using BackendLibrary.Backend.ExternalIntegration.SmsVerification;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.CacheFolder;
using BackendLibrary.Frontend;
using BackendLibrary.LogFolder;
using BackendLibrary.PlatformConfiguration;
using BackendLibrary.QuestionProxy;
using BackendLibrary.SocialNetworks;
using BackendLibrary.UserInterface;
using BackendLibrary.Utils.i18n;

namespace BackendLibrary
{
    public partial class LpBackend
    {
        private long _lastDoneButtonTimestamp;
        /// <summary>
        /// Incremented before the limit check in
        /// OnClickedRequestSmsOnExternalSmsConfirmationScreen.
        /// </summary>
        private int _smsRequestsCount;

        /// <summary>
        /// Set by Initialize and null before it; every caller that goes through Instance depends on
        /// Initialize having run.
        /// </summary>
        public static LpBackend Instance { get; private set; }
        public IFrontend Frontend { get; private set; }
        public IPlatformConfiguration PlatformConfiguration { get; private set; }
        public Card CurrentShowingCard { get; set; }
        public FollowGroupFacebookCard CurrentLikedFacebookCard { get; set; }
        public ApplicationScreenType CurrentScreenType { get; set; }

        /// <summary>
        /// Called once by the application class: the backend talks to the screens through frontend.
        /// </summary>
        public static void Initialize(IFrontend frontend, IPlatformConfiguration platformConfiguration)
        {
            // The instance exists before Engine.Initialize runs, so code started by the engine can
            // already reach LpBackend.Instance and its Frontend.
            Instance = new LpBackend { Frontend = frontend, PlatformConfiguration = platformConfiguration };
            Engine.Initialize();
        }

        public static bool IsEngineRunning()
        {
            return Engine.IsRunning();
        }

        public void OnApplicationStarted()
        {
            Engine.Instance.Start();
        }

        public void OnApplicationClosed()
        {
            Engine.Instance.Stop();
        }

        /// <summary>
        /// These read the engine's model on each access instead of holding it, so a model replaced
        /// by a cache load is seen at once.
        /// </summary>
        public Model Model => Engine.Instance.Model;
        public Menu Menu => Engine.Instance.Model.Menu;
        public int PublicId => Engine.Instance.Model.PublicId;
        public int PartnerId => Engine.Instance.PersistenceFields.PartnerId;
        public string ServerUrl => Engine.Instance.PersistenceFields.ServerUrl;
        /// <summary>
        /// Dot-separated day, month and four-digit year, then the time on a 24-hour clock.
        /// </summary>
        public string LastSyncTimestamp => Engine.Instance.Model.LastSyncTimestamp.ToString("dd.MM.yyyy HH:mm");
        public List<Question> PersonalInfoQuestions => Engine.Instance.Model.GetSortedPersonalInfoQuestions();
        public SocialAccount FacebookAccount => Engine.Instance.Model.FacebookAccount;
        public SocialAccount VkontakteAccount => Engine.Instance.Model.VkontakteAccount;
        public bool NeedToShowChangeCityButton => Engine.Instance.Model.ShouldAskCity();
        public bool NeedToShowChangeLanguageButton => Engine.Instance.Model.ShouldAskLanguage();

        public bool IsFeatureActive(string feature)
        {
            return Engine.Instance.Model.IsFeatureActive(feature);
        }

        public Card GetCard(int cardId)
        {
            return Engine.Instance.Model.GetCard(cardId);
        }

        public Section GetSection(int sectionId)
        {
            return Section.GetSectionById(sectionId);
        }

        public string CurrencyFormat(string value)
        {
            // The partner's format string fills its {0} placeholder with the value, e.g. "150"
            // with "{0} pts" gives "150 pts".
            return string.Format(Engine.Instance.Model.PartnerInfo.CurrencyFormat, value);
        }

        public bool NeedToShowEulaText(WhenShow whenShow)
        {
            return !Engine.Instance.Model.IsEulaChecked;
        }

        public bool IsLoggedIn(SocialAccount.SocialNetworkType type)
        {
            SocialAccount account = GetSocialAccount(type);
            // An account counts as logged in only when the account object exists and has a
            // non-empty id, as set by OnLoggedInToSocialNetwork or ApplyTwitterId.
            return account != null && !string.IsNullOrEmpty(account.Id);
        }

        private SocialAccount GetSocialAccount(SocialAccount.SocialNetworkType type)
        {
            // Any type other than the three named ones falls through to the Odnoklassniki account.
            return type == SocialAccount.SocialNetworkType.Facebook ? FacebookAccount
                : type == SocialAccount.SocialNetworkType.Vkontakte ? VkontakteAccount
                : type == SocialAccount.SocialNetworkType.Twitter ? Engine.Instance.Model.TwitterAccount
                : Engine.Instance.Model.OdnoklassnikiAccount;
        }

        /// <summary>
        /// The invitation posted to a social network: with the network's app when the phone has it, else on the wall once the
        /// client is logged in there.
        /// </summary>
        public void OnClickedSocialNetworkOnInviteFriendFirstScreen(SocialAccount.SocialNetworkType type, InviteFriendCard card)
        {
            // The native app wins even when the client is already logged in; login is asked for
            // only when neither the app nor a login exists.
            if (Frontend.IsNativeAppExist(type))
            {
                Frontend.ShowNativePostMessage(type, card);
            }
            else if (IsLoggedIn(type))
            {
                Frontend.ShowInviteFriendPostMessage(type, card);
            }
            else
            {
                Frontend.SocialNetworkLogin(type, card);
            }
        }

        /// <summary>
        /// The client's account id in the social network, from its sign-in: it goes to the servers with the sync.
        /// </summary>
        public void OnLoggedInToSocialNetwork(SocialAccount.SocialNetworkType type, string id)
        {
            // Relies on the model holding an account object for this type, because the id is set
            // on it directly; only a model save is scheduled here, not a sync.
            GetSocialAccount(type).Id = id;
            Engine.ScheduleSaveModelImmediately();
        }

        public void ApplyTwitterId(string twitterId)
        {
            Engine.Instance.Model.TwitterAccount.Id = twitterId;
            Engine.ScheduleSaveModelImmediately();
        }

        public void OnExitFollowGroupFacebookScreen(FollowGroupFacebookCard card, Like like, bool liked)
        {
            LpLogger.LOG_I("Exit from follow Facebook group screen, card " + card.Id + ", liked: " + liked);
            // Cleared first so the card no longer counts as the one being liked, whatever the
            // result.
            CurrentLikedFacebookCard = null;
            if (liked)
            {
                // A liked card moves from the shown cards to the hidden ones, and the sections are
                // re-sorted around the change.
                Engine.Instance.Model.MoveCardFromShownToHidden(card);
                Engine.Instance.Model.SortSections();
            }
            // The sync is scheduled in both cases before any message. After a like, the main
            // screen opens only when the success message is confirmed; without one, it opens at
            // once.
            Engine.ScheduleUberSync();
            if (liked)
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.JoinFacebookGroupSuccess, card.SuccessMessage, Frontend.ShowMainScreen);
                return;
            }
            Frontend.ShowMainScreen();
        }

        /// <summary>
        /// The VK group or the Tripadvisor review page opens; the follow (unconfirmed: the app cannot see it) goes with the next sync.
        /// </summary>
        public void OnClickedLinkOnFollowGroupScreen(SocialFollowingCard card)
        {
            // A review is kept as the model's single Tripadvisor like, which replaces any earlier
            // one, while group follows are added to the VK account's likes.
            var like = new Like(card.Id, null, true, false);
            if (card is AddReviewTripadvisorCard)
            {
                Engine.Instance.Model.UserLikeTripadvisor = like;
            }
            else
            {
                VkontakteAccount.AddLike(like);
            }
            // The link opens before the success message is created, and the sync is scheduled
            // last.
            Frontend.OpenUrl(card.Link, true);
            ApplicationMessage.CreateOkMessage(card is AddReviewTripadvisorCard ? MessageLogicType.JoinTripadvisorSuccess
                : MessageLogicType.JoinVkontakteGroupSuccess, card.SuccessMessage);
            Engine.ScheduleUberSync();
        }

        public void SetDeviceToken(string deviceToken)
        {
            // A new token is saved and is also followed by a regular sync, whereas the social ids
            // only schedule a save.
            Engine.Instance.Model.DeviceToken = deviceToken;
            Engine.ScheduleSaveModelImmediately();
            Engine.ScheduleSync();
        }

        public void PushMessageReceivedWhileAppOpened(string message)
        {
            // A push shown while the app is open becomes a text-only message with no expiry, and
            // an uber sync is scheduled after it.
            Engine.Instance.MessageCenter.AddMessage(ServerMessage.CreateTextOnly(message, Message.InfinityExpirationTime));
            Engine.ScheduleUberSync();
        }

        public void OnPartnerInfoChanged()
        {
            Frontend.UpdateMainScreen();
        }

        public void ShowOfflineTooLongMessage()
        {
            ApplicationMessage.CreateOkMessage(MessageLogicType.AllValidationCodesFailedUp, I18N.FAILED_UP_ALL_TEN_VALIDATION_CODES);
        }

        public void MakeCallToTechsupport()
        {
            Frontend.MakeCall(Engine.Instance.Model.DefaultTechSupportPhone.PhoneToCall);
        }

        public void OnSelectedOnSelectLanguageMessage(int languageId)
        {
            // First-launch order: the language is set first. If the model still needs a city, the
            // city list is downloaded, and the first-launch tasks start only from
            // OnSelectedOnSelectCityMessage; otherwise they start here.
            SelectLanguage(languageId);
            // The true argument selects the first-launch variant of these tasks; the settings
            // handlers pass false.
            Engine.ScheduleTask(new ChangeLanguageTask(true));
            Engine.ScheduleTask(new GetI18NTask(true));
            if (Engine.Instance.Model.ShouldAskCity())
            {
                Engine.ScheduleDownloadAvailableCitiesTaskFirstLaunch();
            }
            else
            {
                Engine.ScheduleFirstLaunchNecessaryTasks();
            }
        }

        public void OnSelectedOnSelectCityMessage(int cityId)
        {
            SelectCity(cityId);
            Engine.ScheduleTask(new ChangeCityTask(true));
            Engine.ScheduleFirstLaunchNecessaryTasks();
        }

        /// <summary>
        /// Another language chosen in the settings: the server is told, then the texts come in that language.
        /// </summary>
        public void OnSelectedLanguageOnSettingsScreen(int languageId)
        {
            SelectLanguage(languageId);
            Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
            // Unlike first launch, only the language change task is scheduled here, and it runs
            // immediately behind the loading indicator.
            Engine.ScheduleTaskImmediately(new ChangeLanguageTask(false));
        }

        /// <summary>
        /// Another city chosen in the settings: the server gives the client its id there, then the city's cards come with the sync.
        /// </summary>
        public void OnSelectedCityOnSettingsScreen(int cityId)
        {
            SelectCity(cityId);
            Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
            Engine.ScheduleTaskImmediately(new ChangeCityTask(false));
        }

        private static void SelectLanguage(int languageId)
        {
            // The id goes both to the model and to the persistence fields, and only the
            // persistence fields are saved here.
            Engine.Instance.Model.SelectedLanguageId = languageId;
            Engine.Instance.PersistenceFields.SelectedLanguageId = languageId;
            PersistenceCache.SavePersistenceFields();
        }

        private static void SelectCity(int cityId)
        {
            Engine.Instance.Model.SelectedCityId = cityId;
            Engine.Instance.PersistenceFields.SelectedCityId = cityId;
            PersistenceCache.SavePersistenceFields();
        }

        /// <summary>
        /// The points are restored by the client's phone, else by its e-mail, else by support.
        /// </summary>
        public void ShowRestoreAccountScreen()
        {
            // A phone question wins over an e-mail one. With neither among the personal info
            // questions, only the support screen can be offered.
            Question question = PersonalInfoQuestions.FirstOrDefault(q => q.Type == QuestionType.EditPhone)
                                ?? PersonalInfoQuestions.FirstOrDefault(q => q.Type == QuestionType.EditEmail);
            if (question == null)
            {
                Frontend.ShowRestoreAccountTechsupportScreen(I18N.MOVE_POINTS_BY_TECHSUPPORT);
            }
            else
            {
                Frontend.ShowRestoreAccountScreen(question, I18N.ASK_RESTORE_POINTS_AT_FIRST_INSTALL);
            }
        }

        private void ExitValidationScreen()
        {
            // Every validation screen exit passes through here, so all three card kinds clear the
            // flag, schedule the uber sync and return to the main screen. The bonus and present
            // exits first mark the model as validated.
            Engine.IsOnValidationScreen = false;
            Engine.ScheduleUberSync();
            Frontend.ShowMainScreen();
        }

        public void OnExitFromBonusCardValidationScreen()
        {
            Engine.Instance.Model.UserValidatedBonusCard = true;
            ExitValidationScreen();
        }

        public void OnExitFromDiscountCardValidationScreen()
        {
            ExitValidationScreen();
        }

        public void OnExitFromPresentValidationScreen(int presentId, bool askToRateApplication)
        {
            Engine.Instance.Model.UserValidatedPresent = true;
            ExitValidationScreen();
            // The flag is cleared before the hint is tried, so the hint is attempted at most once
            // for each time the flag is set.
            if (HintsCenter.NeedToShowExitValidationHint)
            {
                HintsCenter.NeedToShowExitValidationHint = false;
                HintsCenter.TryToShowExitPresentValidationHint();
            }
            if (askToRateApplication)
            {
                AskToRateApplicationOnMarketIfNeeded(presentId);
            }
        }

        public void AskToRateApplicationOnMarketIfNeeded(int presentId)
        {
            if (LpBackendUtils.NeedToShowRateOnMarketMessage(presentId))
            {
                ApplicationMessage.CreateAskToRateApplicationOnMarketMessage();
            }
        }

        /// <summary>
        /// Whether the answers are correct; else the first wrong one takes the focus and the client is asked to check them.
        /// </summary>
        public bool CheckAnswers(List<IQuestionProxy> answers, List<Question> questions)
        {
            // On failure, GetFirstIncorrectAnswer has to find an answer because one was judged
            // wrong; the focus moves to it before the message appears.
            if (LpBackendUtils.CheckAllAnswersCorrect(answers, questions))
            {
                return true;
            }
            LpBackendUtils.GetFirstIncorrectAnswer(answers, questions).SetFocusToAnswer();
            ApplicationMessage.CreateOkMessage(MessageLogicType.EnterCorrectAnswersForQuestions, I18N.PERSONAL_INFO_SCREEN_ENTER_CORRECT_INFO);
            return false;
        }

        /// <summary>
        /// A menu category's items, their preview images loading.
        /// </summary>
        public void ShowDeliveryCategory(MenuCategory category)
        {
            // Loading of the preview images is scheduled before the screen opens, and LastObjectId
            // records the category id.
            Engine.ScheduleLoadMenuCardsPreviewImages(category);
            LastObjectId = category.Id;
            Frontend.ShowDeliveryCategoryScreen(category);
        }

        /// <summary>
        /// A link of an open-URL card, with the client's personal token where the card asks for one.
        /// </summary>
        public void OpenUrlOfCard(OpenUrlCard card, CardButton button)
        {
            // A card with no secure token type opens the button's text as the URL at once. Any
            // other card goes through OpenUrlWithTokenTask with the token type, the URL and the
            // browser choice.
            if (string.IsNullOrEmpty(card.SecureTokenType))
            {
                OpenUrl(button.ActionText, card.OpenInFullBrowser);
                return;
            }
            Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
            Engine.ScheduleTaskImmediately(new OpenUrlWithTokenTask(card.SecureTokenType, button.ActionText, card.OpenInFullBrowser));
        }

        #region Delivery cart
        /// <summary>
        /// Pick-up orders use the pick-up form questions; every other delivery type uses the
        /// delivery questions.
        /// </summary>
        public List<Question> DeliveryQuestions =>
            Menu.Type == Menu.DeliveryType.PickUp ? Menu.PickUpFormQuestions : Menu.DeliveryQuestions;

        /// <summary>
        /// The menu total goes through the partner's currency format, e.g. a total of 350 with "{0}
        /// pts" shows "350 pts".
        /// </summary>
        public string DeliveryCartPanelText => CurrencyFormat(Menu.TotalPrice().ToString());

        public MenuCard GetMenuItem(int menuItemId)
        {
            return Menu.FindMenuItemById(menuItemId);
        }

        public void ApplyItemCountToCart(int menuItemId, int count)
        {
            // FindMenuItemById has to find the item. The count is set directly, a model save is
            // scheduled, and the cart panel is shown or hidden from the new counts.
            Menu.FindMenuItemById(menuItemId).OrderCount = count;
            Engine.ScheduleSaveModelImmediately();
            ShowDeliveryCartIfNeeded();
        }

        public void ShowDeliveryCartIfNeeded()
        {
            // The panel shows only when the delivery feature is active and at least one item is
            // ordered, so setting the last count to 0 hides it.
            if (IsFeatureActive("delivery") && Menu.MenuItems.Any(item => item.OrderCount > 0))
            {
                Frontend.ShowDeliveryCartPanel();
            }
            else
            {
                Frontend.HideDeliveryCartPanel();
            }
        }

        public void OnClickedGoToCartScreen()
        {
            Frontend.ShowDeliveryCartScreen();
        }

        public void OnClickedOrderButtonOnDeliveryCartScreen()
        {
            Frontend.ShowDeliveryOrderFormScreen(DeliveryQuestions,
                Menu.Type == Menu.DeliveryType.PickUp ? Menu.PickUpFormText : Menu.DeliveryFormText);
        }

        public void OnDeliveryOrderAccepted(string resultText)
        {
            // The cart is emptied and its panel hidden before the result text is shown; the main
            // screen opens once the message is confirmed.
            Menu.SetDeliveryCartEmpty();
            Frontend.HideDeliveryCartPanel();
            ApplicationMessage.CreateOkMessage(MessageLogicType.DeliveryCheckoutResult, resultText, () => Frontend.ShowMainScreen());
        }
        #endregion

        #region External registration
        private static string PhoneDigits(string phone)
        {
            // Keeps only the digits, so "+1 (555) 010-99" becomes "155501099"; the registration
            // tasks receive the phone in this form.
            return new string(phone.Where(char.IsDigit).ToArray());
        }

        public void OnClickedNextButtonOnExternalRegistrationStartScreen(string phone, bool checkboxIsChecked)
        {
            // The trimmed phone is checked against the pattern. The existence task then gets both
            // the digits-only form and the trimmed text as typed.
            if (!RegularExpressions.IsPhoneCorrect(phone.Trim()))
            {
                Frontend.SetTextFieldError(ExternalRegistrationSettings.HintErrorText, TextFieldErrorType.ExternalRegistrationStartScreenPhoneError);
                return;
            }
            Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
            Engine.ScheduleTaskImmediately(new CheckClientExistenceTask(PhoneDigits(phone), phone.Trim(), checkboxIsChecked));
        }

        public void OnClickedNextButtonOnExternalRegistrationFormScreen(string phone, string name, string surname)
        {
            // The name is checked before the surname, so only the first bad field gets an error.
            // Both are checked untrimmed and trimmed only when passed to the task.
            if (!RegularExpressions.IsTextCorrect(name))
            {
                Frontend.SetTextFieldError(ExternalRegistrationSettings.HintErrorText, TextFieldErrorType.ExternalRegistrationFormScreenNameError);
                return;
            }
            if (!RegularExpressions.IsTextCorrect(surname))
            {
                Frontend.SetTextFieldError(ExternalRegistrationSettings.HintErrorText, TextFieldErrorType.ExternalRegistrationFormScreenSurnameError);
                return;
            }
            Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
            Engine.ScheduleTaskImmediately(new RegisterNewClientTask(PhoneDigits(phone), name.Trim(), surname.Trim()));
        }

        public void OnClickedNextButtonOnExternalSmsConfirmationScreen(string phone, string smsCode)
        {
            // The code is trimmed before every check. It has to be numeric, with a length within
            // the configured minimum and maximum; e.g. with limits 4 and 6, "12345" passes and
            // "123" does not.
            smsCode = smsCode.Trim();
            if (!RegularExpressions.IsNumberCorrect(smsCode) || smsCode.Length < ExternalSmsValidationSettings.SmsCodeMinLength
                || smsCode.Length > ExternalSmsValidationSettings.SmsCodeMaxLength)
            {
                Frontend.SetTextFieldError(I18N.WRONG_CODE, TextFieldErrorType.ExternalRegistrationFormSmsCodeError);
                return;
            }
            Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
            Engine.ScheduleTaskImmediately(new SmsVerificationTask(PhoneDigits(phone), smsCode));
        }

        public void OnClickedRequestSmsOnExternalSmsConfirmationScreen(string phone)
        {
            // The counter grows before the comparison. With a limit of 3, the first three requests
            // go out, and the fourth and every later one show the support message instead.
            if (++_smsRequestsCount > ExternalSmsValidationSettings.RetrySmsRequestMaxCount)
            {
                ApplicationMessage.CreateCallToTechsupportMessage(ExternalSmsValidationSettings.SmsEnterCodeMaxRetriesReached);
                return;
            }
            Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
            Engine.ScheduleTaskImmediately(new SmsCodeRequestTask(PhoneDigits(phone)));
        }

        public string GetSmsAuthorizationTimerText(int seconds)
        {
            return LpBackendUtils.FormatTime(seconds);
        }
        #endregion
    }
}
