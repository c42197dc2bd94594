/*
 * Handles user actions from the navigation drawer and several other screens, and builds the
 * element lists those screens display. Most handlers follow one pattern: check the input or
 * network state, and on failure show an OK message through ApplicationMessage and stop. Otherwise
 * they show a loading indicator and hand the work to a task scheduled on Engine, and the task's
 * result arrives later. State is shared through Engine.Instance.Model; the list builders mostly
 * read it under Model.Lock. Engine.IsOnValidationScreen is set and cleared by a matched pair of
 * open and close callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BackendLibrary.Backend.Blackbox;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
using BackendLibrary.Backend.ModelFolder.Internal;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Frontend;
using BackendLibrary.LogFolder;
using BackendLibrary.PlatformConfiguration;
using BackendLibrary.QuestionProxy;
using BackendLibrary.Utils.i18n;
using BackendLibrary.UtilsFolder;
using BackendLibrary.UserInterface;




namespace BackendLibrary
{
    public partial class LpBackend
    {
        /// <summary>
        /// Returns the card's preview image, loading it from the cache first if needed; returns
        /// null when the card id is unknown or the cache load still leaves the image unloaded, so
        /// callers must handle null.
        /// </summary>
        public async Task<LPImage> LoadImageForMessage(int cardId)
        {
            Card card = GetCard(cardId);
            if (card == null)
                return null;
            if (card.PreviewImage.IsLoaded())
                return card.PreviewImage;
            // The cache load runs on a thread-pool thread via Task.Run, so the caller's thread is
            // not blocked; success is judged only by IsLoaded afterwards, not by anything the task
            // returns.
            await
                System.Threading.Tasks.Task.Run(
                    () => new LoadImagesFromCacheTask(card.PreviewImage).DoTaskAndCatchExceptions());
            return card.PreviewImage.IsLoaded() ? card.PreviewImage : null;
        }

        public void OnClickedSettingOnNavigationDrawer()
        {
            Frontend.ShowSettingsScreen();
        }

        /// <summary>
        /// With the online-techsupport feature active, users who are online get a loading indicator
        /// while OpenOnlineTechsupportTask runs. Offline users, and everyone when the feature is
        /// off, get the local techsupport screen.
        /// </summary>
        public void OnClickedTechsupportOnNavigationDrawer()
        {
            if (IsFeatureActive("online-techsupport"))
            {
                // Only NoInternetConnection falls back to the local screen; any other state still
                // schedules the online task, unlike OpenUrl, which demands NormalConnection.
                if (Engine.NetworkState == NetworkState.NoInternetConnection)
                {
                    Frontend.ShowTechsupportScreen();
                    return;
                }
                Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
                Engine.ScheduleTaskImmediately(new OpenOnlineTechsupportTask());
            }
            else
                Frontend.ShowTechsupportScreen();
        }

        /// <summary>
        /// The network check comes before the null/empty check, so an offline user sees the
        /// internet-required message even for an empty url. An empty url while online does nothing.
        /// </summary>
        public void OpenUrl(string url, bool openInFullBrowser)
        {
            try
            {
                if (Engine.NetworkState != NetworkState.NormalConnection)
                {
                    ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue, I18N.INET_REQUIRED_TO_CONTINUE);
                    return;
                }
                if (string.IsNullOrEmpty(url))
                    return;

                // Payment pages are recognised by path plus the current ClientId: with ClientId
                // 42, a url containing "/payment/pay?login=42" takes this branch instead of
                // opening directly.
                if (url.Contains("/payment/register?login=" + Engine.Instance.Model.ClientId) || url.Contains("/payment/pay?login=" +Engine.Instance.Model.ClientId))
                {
                    LpLogger.LOG_I("Best2Pay was detected");
                    Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);

                    // The token task runs immediately and will open the page; SyncTask is queued
                    // through the normal schedule after it.
                    Engine.ScheduleTaskImmediately(new GetBest2PayTokenTask(url, openInFullBrowser));
                    Engine.ScheduleTask(new SyncTask());
                }
                else if (!url.StartsWith("http"))
                {
                    ApplicationMessage.CreateOkMessage(MessageLogicType.SorryFunctionUnvailable, I18N.SORRY_FUNCTION_UNVAILABLE);
                    LpLogger.LOG_E("Can't open url whitch is not start with http(s): " + url);
                    return;
                }
                else
                    Frontend.OpenUrl(url, openInFullBrowser);
            }
            catch (Exception e)
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue, I18N.INET_REQUIRED_TO_CONTINUE);
                LpLogger.LOG_E("Can't open url: " + e.Message, e);
            }
        }

        public void OnClickedAddToCartButtonOnMenuItemScreen(MenuCard menuItem)
        {
            // Each click adds exactly one unit of the item before the add/remove control is shown.
            ApplyItemCountToCart(menuItem.Id, 1);
            Frontend.ShowDeliveryAddRemoveControl();
        }

        public void OnValidationScreenOpened()
        {
            // Paired with OnValidationScreenClosed; the engine flag stays true until the close
            // callback runs.
            Engine.IsOnValidationScreen = true;
        }

        public void OnValidationScreenClosed(Card card)
        {
            Engine.IsOnValidationScreen = false;
            // Clearing the digital code on close means the next validation screen for this loyalty
            // card starts without the previous code.
            if (card is LoyaltyCard)
                (card as LoyaltyCard).DigitalCodeForCurrentQrCode = null;
            // Closing the validation screen of a Present is the point where the app may ask for a
            // market rating.
            if (card is Present)
            {
                AskToRateApplicationOnMarketIfNeeded(card.Id);
            }
        }

        public void OnMessageStartShowing(long messageId)
        {
            Engine.Instance.MessageCenter.OnMessageStartShowing(messageId);
        }

        public void OnMessageEndShowing(long messageId)
        {
            Engine.Instance.MessageCenter.OnMessageEndShowing(messageId);
        }

        /// <summary>
        /// For a phone question, the user is sent either straight to techsupport or to email-based
        /// restore using the first EditEmail question in PersonalInfoQuestions. With no such
        /// question, it falls back to techsupport. An email question always goes to techsupport,
        /// and other question types do nothing.
        /// </summary>
        public void OnClickedForgetButtonOnRestorePointsScreen(Question question, bool notRememberButtonShowsTechsupportScreen)
        {
            switch (question.Type)
            {
                case QuestionType.EditPhone:
                    if (notRememberButtonShowsTechsupportScreen)
                    {
                        Frontend.ShowRestoreAccountTechsupportScreen(I18N.MOVE_POINTS_BY_TECHSUPPORT);
                        return;
                    }
                    var emailQuestions =
                                        PersonalInfoQuestions.Where(q => q.Type == QuestionType.EditEmail);
                    // The loop returns on its first pass, so it only takes the first email
                    // question if one exists.
                    foreach (Question firstEmailFromModel in emailQuestions)
                    {
                        Frontend.ShowRestoreAccountScreen(firstEmailFromModel, I18N.MOVE_POINTS_BY_EMAIL, false);
                        return;
                    }
                    Frontend.ShowRestoreAccountTechsupportScreen(I18N.MOVE_POINTS_BY_TECHSUPPORT);
                    break;
                case QuestionType.EditEmail:
                    Frontend.ShowRestoreAccountTechsupportScreen(I18N.MOVE_POINTS_BY_TECHSUPPORT);
                    break;
            }
        }

        public void OnClickedContinueButtonOnRestorePointsScreen(IQuestionProxy questionProxy, Question question, string answer)
        {
            // A wrong answer blocks the request only when a proxy is supplied; with a null proxy
            // the answer is sent even if IsAnswerCorrect rejects it.
            if (!question.IsAnswerCorrect(answer) && questionProxy != null)
            {
                questionProxy.HighlightWrongAnswer();
                questionProxy.SetFocusToAnswer();
                ApplicationMessage.CreateOkMessage(MessageLogicType.EnterCorrectAnswersForQuestions, I18N.PERSONAL_INFO_SCREEN_ENTER_CORRECT_INFO);
                return;
            }
            Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
            // The answer goes in the phone slot only for EditPhone; any other question type sends
            // it as the email.
            if (question.Type == QuestionType.EditPhone)
                Engine.ScheduleTaskImmediately(new RestorePointsTask(phone: answer, email: null));
            else
                Engine.ScheduleTaskImmediately(new RestorePointsTask(phone: null, email: answer));
        }

        public void OnClickedInviteButtonOnInviteFriendFirstScreen(InviteFriendCard card)
        {
            // InviteFriendPromoCode yields "" when the model has no code, so this also covers a
            // missing promo code object.
            if (string.IsNullOrWhiteSpace(InviteFriendPromoCode))
            {
                LpLogger.LOG_W("No promo-code yet");
                ApplicationMessage.CreateOkMessage(MessageLogicType.SorryFunctionUnvailable, I18N.SORRY_FUNCTION_UNVAILABLE);
                return;
            }
            Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.InviteFriendScreen,"BURGER_KING_SHARE_TO_FRIEND_BUTTON",new AnalyticsOption(AnalyticsOption.CardId, card.Id));
            Frontend.ShowInviteFriendSecondScreen(card, card.QrCodeLink);
        }

        public string InviteFriendPromoCode
        {
            // Never returns null: an empty string stands for no promo code, otherwise the code's
            // ToString form.
            get { return Engine.Instance.Model.InviteFriendPromoCode == null ? "" : Engine.Instance.Model.InviteFriendPromoCode.Code.ToString(); }
        }

        public bool IsBlackBerry()
        {
            // The OS name is lowered before matching, so the check ignores case.
            return PlatformConfiguration.OSName.ToLower().Contains("blackberry");
        }

        public void OnClickedGetCodeButtonOnPhoneConfirmationScreen(string phoneNumber)
        {
            // Only spaces are trimmed; tabs or other whitespace remain and go to validation as
            // they are.
            phoneNumber = phoneNumber.Trim(new char[]{' '});

            // Valid when the number is not just the partner's phone prefix, passes IsPhoneCorrect
            // and has no "]]". For example, if the prefix is "+7", an entry of "+7 " trims to "+7"
            // and is rejected.
            if (!(phoneNumber != Engine.Instance.Model.PartnerInfo.PhonePrefix && RegularExpressions.IsPhoneCorrect(phoneNumber)
                && !phoneNumber.Contains("]]")))
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.EnterCorrectAnswersForQuestions, I18N.PERSONAL_INFO_SCREEN_ENTER_CORRECT_INFO);
                return;
            }
            Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
            Engine.ScheduleTaskImmediately(new PhoneConfirmationGetSmsCodeTask(phoneNumber));
        }


        public void OnClickedContinueButtonOnPhoneConfirmationCodeScreen(string code)
        {
            code = code.Trim(new char[]{' '});
            // The code must pass IsNumberCorrect, contain no "]]" and be at least two characters
            // long, so a one-digit "5" is rejected.
            if (!(RegularExpressions.IsNumberCorrect(code) && !code.Contains("]]") && code.Length >=2))
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.EnterCorrectAnswersForQuestions, I18N.PERSONAL_INFO_SCREEN_ENTER_CORRECT_INFO);
                return;
            }
            Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
            Engine.ScheduleTaskImmediately(new PhoneConfirmationFinalTask(code));
        }

        public void OnClickedMoreButtonOnMainScreenSectionAndroid(int sectionId)
        {
            Section section = GetSection(sectionId);
            if (section == null)
            {
                LpLogger.LOG_E("On clicked MoreButton on section " + sectionId + " but cant find section in model");
                return;
            }
            // LastObjectId is recorded before the full section is shown. Its preview images are
            // then queued at high priority, after the screen is already displayed.
            LastObjectId = sectionId;
            Frontend.ShowMainScreenFullSectionAndroid(section);
            Engine.ScheduleHighPriorityLoadAbstractSectionPreviewImages(section);
        }

        public PosOnMapCard PosOnMapCard
        {
            // Returns the first PosOnMapCard in AllCards, or null when the model has none.
            get { return (PosOnMapCard) Engine.Instance.Model.AllCards.FirstOrDefault((Card card) => card is PosOnMapCard); }
        }

        public List<PartnerContact> PartnerContacts
        {
            // Callers always get a list, empty when partner info has no contacts.
            get { return Engine.Instance.Model.PartnerInfo.PartnerContacts ?? new List<PartnerContact>(); }
        }

        public string CurrencyString
        {
            // The currency format is filled with an empty amount to leave only the symbol part: a
            // format of "{0} USD" gives " USD", leading space included.
            get { return string.Format(Engine.Instance.Model.PartnerInfo.CurrencyFormat, ""); }
        }

        public Phone PartnerPhone
        {
            get { return Engine.Instance.Model.PartnerInfo.PartnerPhone; }
        }

        public Site PartnerSite
        {
            get { return Engine.Instance.Model.PartnerInfo.PartnerSite; }
        }

        public string ApplicationName
        {
            get
            {
                // Returns an empty string while partner info is not yet loaded.
                if (Engine.Instance.Model.PartnerInfo == null)
                    return "";
                return Engine.Instance.Model.PartnerInfo.ApplicationName;
            }
        }

        public void OnClickedInviteFriendOnNavigationDrawer()
        {
           // Acts as a main-screen click on the first InviteFriendCard; with no such card the
           // click does nothing.
           foreach( var firstInviteFriendCardFromModel in Engine.Instance.Model.AllCards.OfType<InviteFriendCard>())
           {
               OnClickedCardOnMainScreen(firstInviteFriendCardFromModel.Id);

               return;
           }
        }

        public void OnClickedLateButtonOnFeedbackMessage(int currentRating, int ccid, FeedbackType type, string text)
        {
            // The stored message always starts with rating 0. The main screen is refreshed so that
            // GetMainScreenCards can decide, through NeedToShow, whether to show a feedback card.
            Engine.Instance.Model.CurrentFeedbackMessage = new FeedbackMessage(0, ccid, type, text);
            Frontend.UpdateMainScreen();
        }

        public List<IMainScreenElement> GetFullSectionScreenCards(int sectionId)
        {
            // Output order is the section element itself (left out when the feature shows section
            // names in the navigation bar), then its description if it is not blank, then all its
            // cards. An unknown id sends the user back to the main screen and returns an empty
            // list.
            lock (Model.Lock)
            {
                if (Engine.Instance.Model == null || Engine.Instance.Model.SortedSections == null)
                    return new List<IMainScreenElement>();
                var neededSection =
                    Engine.Instance.Model.SortedSections.FirstOrDefault(s => s.Id == sectionId);
                if (neededSection == null)
                {
                    Frontend.ShowMainScreen();
                    return new List<IMainScreenElement>();
                }
                var result = new List<IMainScreenElement>();
                if (!IsFeatureActive("show-section-names-on-navigation-bar"))
                    result.Add(neededSection);
                if (!string.IsNullOrWhiteSpace(neededSection.Description))
                    result.Add(new SimpleTextElement(neededSection.Description));
                result.AddRange(neededSection.Cards.Cast<IMainScreenElement>());
                return result;
            }
        }

        /// <summary>
        /// Builds a menu category in the same layout as GetFullSectionScreenCards: the category
        /// element, then an optional description, then its cards, with the same fallback to the
        /// main screen for an unknown id.
        /// </summary>
        public List<IMainScreenElement> GetMenuItemsCards(int categoryId)
        {
            lock (Model.Lock)
            {
                if (Engine.Instance.Model == null || Engine.Instance.Model.Menu == null)
                    return new List<IMainScreenElement>();
                var neededCategory = Engine.Instance.Model.Menu.SortedCategories.FirstOrDefault(cat => cat.Id == categoryId);
                if (neededCategory == null)
                {
                    Frontend.ShowMainScreen();
                    return new List<IMainScreenElement>();
                }
                var result = new List<IMainScreenElement>();
                if (!IsFeatureActive("show-section-names-on-navigation-bar"))
                    result.Add(neededCategory);
                if (!string.IsNullOrWhiteSpace(neededCategory.Description))
                    result.Add(new SimpleTextElement(neededCategory.Description));
                result.AddRange(neededCategory.Cards.Cast<IMainScreenElement>());
                return result;
            }
        }

        /// <summary>
        /// Unlike the other builders, this one does not take Model.Lock. The menu header element is
        /// added only when Header is non-empty and section names are not shown in the navigation
        /// bar.
        /// </summary>
        public List<IMainScreenElement> GetMenuCategoriesCards()
        {
            if (Engine.Instance.Model == null || Engine.Instance.Model.Menu == null || Engine.Instance.Model.Menu.SortedCategories == null)
                return new List<IMainScreenElement>();
            List<MenuCategory> allMenuCategories = Engine.Instance.Model.Menu.SortedCategories;

            var result = new List<IMainScreenElement>();
            if (!string.IsNullOrEmpty(Engine.Instance.Model.Menu.Header) && !IsFeatureActive("show-section-names-on-navigation-bar"))
                result.Add(Engine.Instance.Model.Menu);
            if (!string.IsNullOrWhiteSpace(Engine.Instance.Model.Menu.MenuScreenText))
                result.Add(new SimpleTextElement(Engine.Instance.Model.Menu.MenuScreenText));
            result.AddRange(allMenuCategories.Cast<IMainScreenElement>());
            return result;
        }

        /// <summary>
        /// Copies SortedSections into a new list and iterates that copy. The output is the main
        /// image element, then an optional feedback card, then each section. A ParentSection is
        /// followed by its first CardsCountToShow cards: with CardsCountToShow 3 and 5 cards, the
        /// section plus 3 cards are added. Other sections add only themselves.
        /// </summary>
        public List<IMainScreenElement> GetMainScreenCards()
        {
            lock (Model.Lock)
            {
                if (Engine.Instance.Model == null || Engine.Instance.Model.SortedSections == null)
                    return new List<IMainScreenElement>();
                List<Section> allShownSections = new List<Section>(Engine.Instance.Model.SortedSections);
                var result = new List<IMainScreenElement>();
                result.Add(new MainScreenImageElement());
                if (Engine.Instance.Model.CurrentFeedbackMessage != null && Engine.Instance.Model.CurrentFeedbackMessage.NeedToShow())
                    result.Add(new FeedbackMessageCard(Engine.Instance.Model.CurrentFeedbackMessage.CurrentRating));
                foreach (var section in allShownSections)
                {
                    result.Add(section);
                    if (section is ParentSection)
                        result.AddRange(section.Cards.Take((section as ParentSection).CardsCountToShow).Cast<IMainScreenElement>());
                }
                return result;
            }
        }

        /// <summary>
        /// Stores the chosen rating, then posts a feedback form with infinite expiration to the
        /// message center. It does nothing when there is no current feedback message.
        /// </summary>
        public void ShowFullFeedbackMessage(int currentRating)
        {
            if (Engine.Instance.Model.CurrentFeedbackMessage != null)
            {
                Engine.Instance.Model.CurrentFeedbackMessage.UpdateRating(currentRating);
                var feedback = Engine.Instance.Model.CurrentFeedbackMessage;
                var message = ServerMessage.CreateFeedbackForm(feedback.Type, feedback.Message, Message.InfinityExpirationTime, feedback.Ccid);
                Engine.Instance.MessageCenter.AddMessage(message);
            }
        }

        /// <summary>
        /// The settings entry is shown if any of its items would appear; an exception while
        /// checking hides the entry instead of propagating.
        /// </summary>
        public bool NeedToShowNavigationDrawerSettings()
        {
            try
            {
                return IsFeatureActive("show-pis-on-info-screen") ||
                       NeedToShowChangeCityButton ||
                       NeedToShowChangeLanguageButton ||
                       IsFeatureActive("restore-points-screen") ||
                       IsFeatureActive("unsubscribe-for-push-button") ||
                       NeedToShowEulaText(WhenShow.Default);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// A split-order card is a shown OpenUrlCard with a non-blank SecureTokenType and a button
        /// whose ActionText contains "split" (case-sensitive). GetSplitOrderCard uses the same
        /// filter, so the drawer entry and the card it opens agree.
        /// </summary>
        public bool NeedToShowNavigationDrawerSplitOrder()
        {
            try
            {
                return
                    Engine.Instance.Model.ShownCards.Where(
                        card => card is OpenUrlCard && !string.IsNullOrWhiteSpace((card as OpenUrlCard).SecureTokenType)).
                        Any(card => (card as OpenUrlCard).Buttons.Any(item => item.ActionText.Contains("split")));
            }
            catch
            {
                return false;
            }
        }

        public OpenUrlCard GetSplitOrderCard()
        {
            try
            {
                // Returns the first matching card in ShownCards order, or null when none matches
                // or an exception is thrown.
                return
                    Engine.Instance.Model.ShownCards.Where(
                        card => card is OpenUrlCard && !string.IsNullOrWhiteSpace((card as OpenUrlCard).SecureTokenType)).
                        Where(card => (card as OpenUrlCard).Buttons.Any(item => item.ActionText.Contains("split"))).
                        Select(card => card as OpenUrlCard).FirstOrDefault();
            }
            catch
            {
                return null;
            }
        }

        public bool NeedToShowNavigationDrawerShowMenu()
        {
            try
            {
                // The menu entry is limited to a single partner id; for that partner it appears
                // only when a ShowMenuCard is among the shown cards.
                if (Engine.Instance.PersistenceFields.PartnerId != 1919)
                    return false;
                return Engine.Instance.Model.ShownCards.Any(card => card is ShowMenuCard);
            }
            catch
            {
                return false;
            }
        }
    }
}
