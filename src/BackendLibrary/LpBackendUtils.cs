/*
 * Static entry points that the UI calls when the user taps a card on the main screen, enters a sum
 * or form answers, confirms a delivery, or receives a push message. Each handler checks the shared
 * Engine.Instance.Model, the network state and LpBackend feature flags, then either shows a
 * frontend screen, raises an ApplicationMessage, or schedules a task on Engine. Checks run in a
 * fixed order and the first failing one ends the handler. Answer and sum validators return or
 * report results for the form screens, and they also write trimmed values and saved answers back
 * into the model. Push handling branches on whether the engine is running: live messages go to
 * in-app handling, otherwise a local notification is built from the cached model.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BackendLibrary.LogFolder;
using BackendLibrary.Backend;
using System.Collections.Generic;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Backend.EngineFolder;
using System.Text.RegularExpressions;
using BackendLibrary.Utils.i18n;
using global::Frontend;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.CacheFolder;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.QuestionProxy;
using Newtonsoft.Json;

namespace BackendLibrary
{
    public static class LpBackendUtils
    {
        public const string AnalyticsId_1632 = "YOUR_ANALYTICS_ID_1632";
        public const string AnalyticsId_1658 = "YOUR_ANALYTICS_ID_1658";

        /// <summary>
        /// Forwards to LpBackend so every feature gate in this class reads the same flag set.
        /// </summary>
        private static bool IsFeatureActive(string feature) {
            return LpBackend.Instance.IsFeatureActive(feature);
        }

        /// <summary>
        /// Precedence: remote-validation wins even for cards with no validation codes, then
        /// teaspoon-integration, then no-sum-enter-on-bc, and only then the manual sum screen.
        /// </summary>
        public static void OnClickedBonusCardOnMainScreen(BonusCard bonusCard) {
            LpLogger.LOG_I("BonusCard clicked on main screen: " + bonusCard);
            #region remote-validation feature
            if(IsFeatureActive("remote-validation")) {
                ApplicationMessage.CreateOkMessage(MessageLogicType.BonusCardRemoteValidation, 
                                                   string.Format(bonusCard.TextToShowOnValidationScreen, LpBackend.Instance.PublicId));
                return;
            }
            #endregion
            if(bonusCard.HasValidationCodes()) {
                #region teaspoon-integration feature
                if(IsFeatureActive("teaspoon-integration")) {
                    // Two hours in milliseconds (2 × 3,600,000 = 7,200,000).
                    const long MIN_TIMESTAMP_TO_ENCLUDE_PRESENTS_IN_MULTICODE = 2 * 3600000;
                    // Cut-off is server time minus two hours. For example, server time 10,000,000
                    // ms gives a cut-off of 2,800,000, so a pending used at 2,000,000 is dropped
                    // and one used at 5,000,000 is kept.
                    long timestampAdjusted = LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow) - MIN_TIMESTAMP_TO_ENCLUDE_PRESENTS_IN_MULTICODE;
                    // Mutates the shared model list in place, so stale pendings are gone for every
                    // later reader, not just for this check.
                    Engine.Instance.Model.PendingsToValidateWithBonuscard.RemoveAll(pending => pending.UseTimestamp < timestampAdjusted);
                    // Any surviving recent pending blocks direct validation and asks the user to
                    // apply presents first.
                    if(Engine.Instance.Model.PendingsToValidateWithBonuscard.Count != 0) {
                        ApplicationMessage.CreateTeaspoonApplyYourPresentsMessage();
                    }else {
                       bonusCard.TeaspoonValidate();  
                    }
                    return;
                }
                #endregion
                #region no-sum-enter-on-bc feature
                if(IsFeatureActive("no-sum-enter-on-bc")) {
                    // Validates at once with a fixed zero amount and multiplier 1, so no sum
                    // screen is shown.
                    bonusCard.Validate(new PurchaseAmount(0, 1));
                    return;
                }
                #endregion
                // A multiplier other than 1 means fractional sums are possible, so the input
                // screen offers a decimal point.
                bool showDot = bonusCard.Multiplier != 1;
                LpBackend.Instance.Frontend.ShowSumInputScreen(showDot, I18N.BONUSCARD_SELECT_PRICE, bonusCard);
            }else {
                LpLogger.LOG_W("No validation codes for bonus card");
                ApplicationMessage.CreateOkMessage(MessageLogicType.AllValidationCodesFailedUp, I18N.FAILED_UP_ALL_TEN_VALIDATION_CODES);
            }
        }

        public static void OnClickedDiscountCardOnMainScreen(DiscountCard discountCard) {
            LpLogger.LOG_I("DiscountCard clicked on main screen: " + discountCard);
            discountCard.Validate();
        }

        public static void OnClickedPayWithPointsCardOnMainScreen(PayWithPointsCard payWithPointsCard) {
            LpLogger.LOG_I("PayWithPointsCard clicked on main screen: " + payWithPointsCard);
            // Checks run in order: validation codes left, then a positive points balance, then the
            // offline limit. The first failure shows its message and stops.
            if(payWithPointsCard.HasValidationCodes()) {
                if(Engine.Instance.Model.GetPointsAmount() <= 0) {
                    ApplicationMessage.CreateOkMessage(MessageLogicType.NoAnyPointsToPay, I18N.NO_ANY_POINTS_TO_PAY);
                }else {
                    if(IsOfflineTooLong()) {
                        LpBackend.Instance.ShowOfflineTooLongMessage();
                    }else {
                        // LastObjectId is recorded before the screen opens, so later steps can
                        // tell which card is being paid.
                        LpBackend.LastObjectId = payWithPointsCard.Id;
                        LpBackend.Instance.Frontend.ShowPayWithPointsCardScreen(payWithPointsCard);
                    }
                }
            }else {
                ApplicationMessage.CreateOkMessage(MessageLogicType.AllValidationCodesFailedUp, I18N.FAILED_UP_ALL_TEN_VALIDATION_CODES);
            }
        }

        public static void OnClickedPresentOnMainScreen(Present present) {
            LpLogger.LOG_I("Present clicked on main screen: " + present);

            // The present screen always opens. When offline too long, a popup is then shown on top
            // of it rather than blocking it.
            LpBackend.Instance.Frontend.ShowPresentScreen(present);
			if (IsOfflineTooLong()) {
				LpBackend.Instance.Frontend.ShowPopup(I18N.FAILED_UP_ALL_TEN_VALIDATION_CODES);		
			}
        }

        public static void OnClickedOfferOnMainScreen(Offer offer) {
            LpLogger.LOG_I("Offer clicked on main screen: " + offer);
            LpBackend.Instance.Frontend.ShowOfferScreen(offer);
        }

        public static void OnClickedMakeCallCardOnMainScreen(MakeCallCard makeCallCard) {
            LpLogger.LOG_I("MakeCallCard clicked on main screen: " + makeCallCard);
            // Zero buttons only logs, one button dials its ActionText directly, and two or more
            // let the user pick on a dedicated screen.
            if(makeCallCard.Buttons.Count == 0) {
                LpLogger.LOG_E("MakeCallCard has no phones. Id: " + makeCallCard.Id);
            }else if(makeCallCard.Buttons.Count == 1) {
                if(string.IsNullOrEmpty(makeCallCard.Buttons[0].ActionText)) {
                    LpLogger.LOG_E("MakeCallCard has no phones. Id: " + makeCallCard.Id);
                }else {
                    LpBackend.Instance.Frontend.MakeCall(makeCallCard.Buttons[0].ActionText);
                }
            }else {
                LpBackend.Instance.Frontend.ShowMakeCallCardScreen(makeCallCard);
            }
        }

        public static void OnClickedOpenUrlCardOnMainScreen(OpenUrlCard openUrlCard) {
            LpLogger.LOG_I("OpenUrlCard clicked on main screen: " + openUrlCard);
            // Only NoInternetConnection blocks here, so any other network state proceeds.
            if(Engine.NetworkState == NetworkState.NoInternetConnection) {
                ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue, I18N.INET_REQUIRED_TO_CONTINUE);
            }else {
                if(openUrlCard.Buttons.Count == 0) {
                    LpLogger.LOG_E("OpenUrlCard has no urls. Id: " + openUrlCard.Id);
                }else if(openUrlCard.Buttons.Count == 1) {
                    if(string.IsNullOrEmpty(openUrlCard.Buttons[0].ActionText.Replace("http://", ""))) {
                        LpLogger.LOG_E("OpenUrlCard has no urls. Id: " + openUrlCard.Id);
                    }else {
                        // A trigger card without a secure token type gets its own confirmation
                        // screen. Every other single-URL card opens straight away.
                        if(string.IsNullOrEmpty(openUrlCard.SecureTokenType) && openUrlCard.IsTriggerCard()) {
                            LpBackend.Instance.Frontend.ShowTriggerOpenUrlCardScreen(openUrlCard);
                        }else {
                            LpBackend.Instance.OpenUrlOfCard(openUrlCard, openUrlCard.Buttons[0]);
                        }
                    }
                }else {
                    LpBackend.Instance.Frontend.ShowOpenUrlCardScreen(openUrlCard);
                }
            }
        }

        public static void OnClickedInviteFriendCardOnMainScreen(InviteFriendCard inviteFriendCard) {
            LpLogger.LOG_I("InviteFriendCard clicked on main screen: " + inviteFriendCard);
            // An expired promo code (expiry at or before server now) is cleared first, so the
            // offline check below sees it as missing.
            if(Engine.Instance.Model.InviteFriendPromoCode != null && Engine.Instance.Model.InviteFriendPromoCode.ExpirationTimestamp <= LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow)) {
                LpLogger.LOG_I("Promo code: " + Engine.Instance.Model.InviteFriendPromoCode.Code + " for invite friend has expired");
                Engine.Instance.Model.InviteFriendPromoCode = null;
            }
            // Offline is allowed only while a still-valid cached promo code exists, because the
            // invite screen can show it without a request.
            if(Engine.NetworkState == NetworkState.NoInternetConnection && Engine.Instance.Model.InviteFriendPromoCode == null) {
                ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue, I18N.INET_REQUIRED_TO_CONTINUE);
            }else {
                LpBackend.Instance.Frontend.ShowInviteFriendFirstScreen(inviteFriendCard);
            }
        }

        public static void OnClickedFollowGroupFacebookCardOnMainScreen(FollowGroupFacebookCard followGroupFacebook) {
            LpLogger.LOG_I("FollowGroupFacebook clicked on main screen: " + followGroupFacebook);
            if(Engine.NetworkState == NetworkState.NoInternetConnection)
                ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue, I18N.INET_REQUIRED_TO_CONTINUE);
            else {
                LpBackend.Instance.Frontend.ShowLikeFacebookScreen(followGroupFacebook);
                // Stored after the screen is shown, so the backend can tell which Facebook card
                // the follow-up belongs to.
                LpBackend.Instance.CurrentLikedFacebookCard = followGroupFacebook;
            }
        }

        public static void OnClickedFollowGroupVkontakteCardOnMainScreen(FollowGroupVkontakteCard followGroupVkontakteCard) {
            LpLogger.LOG_I("FollowGroupVkontakte clicked on main screen: " + followGroupVkontakteCard);
            if(Engine.NetworkState == NetworkState.NoInternetConnection) {
                ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue, I18N.INET_REQUIRED_TO_CONTINUE);
            }else {
                // After the follow screen opens, the card is moved from shown to hidden and the
                // sections are re-sorted, so it disappears from the main list.
                LpBackend.Instance.Frontend.UpdateMainScreen();
                LpBackend.Instance.Frontend.ShowFollowGroupVkontakteScreen(followGroupVkontakteCard);
                Engine.Instance.Model.MoveCardFromShownToHidden(followGroupVkontakteCard);
                Engine.Instance.Model.SortSections();
            }
        }

        public static void OnClickedPosOnMapCardOnMainScreen(PosOnMapCard posOnMapCard) {
            LpLogger.LOG_I("PosOnMapCard clicked on main screen: " + posOnMapCard);
            LpBackend.Instance.Frontend.ShowPosOnMapCardScreen(posOnMapCard);
        }

        public static void OnClickedEnterPromoCodeCardOnMainScreen(EnterPromoCodeCard enterPromoCodeCard) {
            LpLogger.LOG_I("EnterPromoCodeCard clicked on main screen: " + enterPromoCodeCard);
            // The internet requirement applies only when EnteredPromoCode is not -1. With -1 the
            // prompt opens even offline.
            if(Engine.NetworkState == NetworkState.NoInternetConnection && Engine.Instance.Model.EnteredPromoCode != -1) {
                ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue, I18N.INET_REQUIRED_TO_CONTINUE);
            }else {
                ApplicationMessage.CreateAskPromoCodeMessage(enterPromoCodeCard.TextToAskPromoCode, () => {
                    //На случай отмены ничего не делам
                });
            }
        }

        public static void OnClickedAddReviewTripadvisorCardOnMainScreen(AddReviewTripadvisorCard tripadvisorCard) {
            LpLogger.LOG_I("AddReviewTripadvisorCard clicked on main screen: " + tripadvisorCard);
            if(Engine.NetworkState == NetworkState.NoInternetConnection) {
                ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue, I18N.INET_REQUIRED_TO_CONTINUE);
            }else {
                LpBackend.Instance.Frontend.ShowFollowTripadvisorScreen(tripadvisorCard);
            }
        }

        public static void OnClickedMenuCardOnMainScreen(ShowMenuCard showMenuCard) {
            LpLogger.LOG_I("MenuCard clicked on main screen: " + showMenuCard);
            if(Engine.Instance.Model.Menu == null) {
                LpLogger.LOG_W("Menu card is on screen, but menu is null");
                return;
            }
            // Copies the sorted categories so the count checks and indexing below work on a stable
            // snapshot.
            List<MenuCategory> menuCategories = new List<MenuCategory>(Engine.Instance.Model.Menu.SortedCategories);
            if(menuCategories.Count == 0) {
                ApplicationMessage.CreateOkMessage(MessageLogicType.SorryFunctionUnvailable, I18N.SORRY_FUNCTION_UNVAILABLE);
            }else if(menuCategories.Count == 1) {
                // A single category skips the overview and opens that category directly.
                LpBackend.Instance.ShowDeliveryCategory(menuCategories[0]);
            }else {
                Engine.ScheduleHighPriorityLoadMenuCategoriesImages();
                LpBackend.Instance.Frontend.ShowDeliveryOrMenuScreen();
            }
            // Category images are queued at high priority after every non-null-menu branch,
            // including the empty-menu message.
            Engine.ScheduleHighPriorityLoadMenuCategoriesImages();
        }

        /// <summary>
        /// A null or empty certificate list only logs a warning, so tapping the card shows nothing.
        /// </summary>
        public static void OnClickedShowGiftCertificatesCardOnMainScreen() {
            if(Engine.Instance.Model.GiftCertificateImages == null || Engine.Instance.Model.GiftCertificateImages.Count == 0) {
                LpLogger.LOG_W("ShowGiftCertificatesCard is on screen, but no certificates were found");
            }else {
                Engine.ScheduleHighPriorityLoadGiftCertificateImages();
                LpBackend.Instance.Frontend.ShowGiftCertificateImagesScreen();
            }
        }

        public static void OnClickedPayBySmsCardOnMainScreen(PayBySmsCard payBySmsCard) {
            LpLogger.LOG_I("PayBySmsCard clicked on main screen: " + payBySmsCard);
            LpBackend.Instance.Frontend.ShowPayBySmsCardScreen(payBySmsCard);
        }

        public static void OnClickedShowQRCodeCardOnMainScreen(ShowQRCodeCard showQrCodeCard) {
            LpLogger.LOG_I("ShowQRCodeCard clicked on main screen: " + showQrCodeCard);
            LpBackend.Instance.Frontend.ShowQRCodeCardValidationScreen(showQrCodeCard.Text, showQrCodeCard.QRCodeString, showQrCodeCard);
        }

        public static void OnClickedFormCardOnMainScreen(FormCard card) {
            LpLogger.LOG_I("FormCard clicked on main screen: " + card);
            if(Engine.NetworkState == NetworkState.NoInternetConnection) {
                ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue, I18N.INET_REQUIRED_TO_CONTINUE);
            }else {
                LpBackend.Instance.Frontend.ShowFormCardScreen(card);
            }
        }

        public static bool IsOfflineTooLong() {
            // 1,209,600,000 ms is 14 days (14 × 24 × 3,600,000). The limit must be strictly
            // exceeded, measured from the last server sync to server now.
            return LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow) - Engine.Instance.Model.LastSyncTimestampServer > 1209600000L;
        }

        /// <summary>
        /// Decides one answer's validity against its question. Unknown questions and text-only
        /// questions always pass. An empty answer passes only if the question is optional.
        /// Otherwise the check is chosen by the answer's own Type.
        /// </summary>
        public static bool IsAnswerCorrect(EnteredAnswer enteredAnswer, List<Question> questions) {
            Question question = Question.GetQuestion(enteredAnswer.QuestionId, questions);
            if(question == null) {
                return true;
            }
            if(question.Type == QuestionType.TextOnly) {
                return true;
            }
            if(string.IsNullOrEmpty(enteredAnswer.ToString())) {
                // Empty means ToString() yields null or "", so a required question with a blank
                // answer fails here.
                return !question.Required;
            }
            string enteredAnswerText = enteredAnswer.ToString();
            if(enteredAnswerText.Contains("]]")) {   //Защита от случайного ввода
                return false;
            }
            // Only spaces are trimmed; tabs and newlines stay. The trimmed text is what the regex
            // checks see.
            enteredAnswerText = enteredAnswerText.Trim(new char[] { ' ' });
            if(enteredAnswer.Value is String) {
                // Writes the trimmed string back into the answer, so the caller later saves the
                // trimmed value.
                enteredAnswer.Value = (enteredAnswer.Value as String).Trim(new char[] { ' ' });
            }
            // The switch uses enteredAnswer.Type rather than question.Type. Types not listed, such
            // as choice questions, fall to default and pass.
            switch(enteredAnswer.Type) {
                case QuestionType.EditEmail:
                    return RegularExpressions.IsEmailCorrect(enteredAnswerText);
                case QuestionType.EditNumber:
                    return RegularExpressions.IsNumberCorrect(enteredAnswerText);
                case QuestionType.EditPhone:
                    return RegularExpressions.IsPhoneCorrect(enteredAnswerText);
                case QuestionType.EditText:
                case QuestionType.MutliLineEditText:
                    return RegularExpressions.IsTextCorrect(enteredAnswerText);
                case QuestionType.Password:
                    return RegularExpressions.IsTextCorrect(enteredAnswerText);
                case QuestionType.Date:
                    return RegularExpressions.IsDateCorrect(enteredAnswerText);
                case QuestionType.Time:
                    return RegularExpressions.IsTimeCorrect(enteredAnswerText);
                default:
                    return true;
            }
        }

        /// <summary>
        /// Applies the same "]]" rejection and space trimming as IsAnswerCorrect, for an email
        /// entered outside a question form.
        /// </summary>
        public static bool IsEmailCorrect(String enteredAnswerText) {
            if(enteredAnswerText.Contains("]]")) {   //Защита от случайного ввода
                return false;
            }
            enteredAnswerText = enteredAnswerText.Trim(new char[] { ' ' });
            return RegularExpressions.IsEmailCorrect(enteredAnswerText);
        }

        /// <summary>
        /// Rejects null or empty text and text where 70% or more of the characters are digits,
        /// punctuation or spaces. For example, "12 34" has 5 of 5 such characters, ratio 1.0, and
        /// fails. "ok!!" has 2 of 4, ratio 0.5, and passes.
        /// </summary>
        public static bool IsFeedbackCommentAdequate(String text) {
            if(String.IsNullOrEmpty(text)) {
                return false;
            }
            Int32 specialCharsCount = 0;
            for(int i = 0; i < text.Length; i++) {
                char c = text.ToCharArray()[i];
                if("1234567890.,№;%:?*-=[]{}()!@#$%$^&*/\\‘`\"” ".Contains(c)) {//Спец. символы и пробелы
                    specialCharsCount++;
                }
            }
            // The comparison is strict, so exactly 0.7 (for example 7 special characters out of
            // 10) is rejected.
            return (Double)specialCharsCount / (Double)text.Length < 0.7;
        }

        /// <summary>
        /// Checks every proxy without stopping at the first failure, so all wrong answers are
        /// highlighted in one pass. A null answer counts as wrong but is not logged.
        /// </summary>
        public static bool CheckAllAnswersCorrect(List<IQuestionProxy> questionProxies, List<Question> questions) {
            bool allAnswersCorrect = true;
            foreach(IQuestionProxy questionProxy in questionProxies) {
                EnteredAnswer enteredAnswer = questionProxy.GetAnswer();
                if(enteredAnswer == null || !IsAnswerCorrect(enteredAnswer, questions)) {
                    if(enteredAnswer != null) {
                        LpLogger.LOG_W("Detected incorret answer: (" + enteredAnswer + ") for question: " + enteredAnswer.QuestionId);
                    }
                    questionProxy.HighlightWrongAnswer();
                    allAnswersCorrect = false;
                }
            }
            return allAnswersCorrect;
        }

        /// <summary>
        /// Uses the same rule as CheckAllAnswersCorrect but does not highlight. The query is lazy,
        /// so it stops at the first failing proxy and returns null when all pass.
        /// </summary>
        public static IQuestionProxy GetFirstIncorrectAnswer(List<IQuestionProxy> questionProxies, List<Question> questions) {
            return (from questionProxy in questionProxies
                    let enteredAnswer = questionProxy.GetAnswer()
                    where enteredAnswer == null || !IsAnswerCorrect(enteredAnswer, questions)
                    select questionProxy).FirstOrDefault();
        }

        /// <summary>
        /// Applies the answers to the model, stamps the edit time with local (not server) time and
        /// saves. The rest depends on whether this is the first-launch flow.
        /// </summary>
        public static void SavePersonalInfoAndShowMainScreen(List<EnteredAnswer> enteredAnswers, bool canGoBack) {
            Model.ApplyEnteredAnswers(enteredAnswers);
            Engine.Instance.Model.UserDataLastEditTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.Now);
            Engine.ScheduleSaveModelImmediately();
            // First launch without a back option: a loading indicator stays up until the sync
            // callback hides it, shows the main screen and schedules the full sync.
            if(!canGoBack && LpBackend.Instance.IsFeatureActive("enter-personal-info-at-first-launch")) {
                Engine.ScheduleTaskImmediately(new SyncTask(false, () => {
                    LpBackend.Instance.Frontend.HideLoadingIndicator();
                    LpBackend.Instance.Frontend.ShowMainScreen();
                    Engine.ScheduleUberSync();
                }));
                LpBackend.Instance.Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
            }else {
                // Normal edit: the main screen appears at once and a plain sync runs in the
                // background with no callback.
                LpBackend.Instance.Frontend.ShowMainScreen();
                Engine.ScheduleTaskImmediately(new SyncTask(false, null));
            }
        }

        /// <summary>
        /// Each form question is cleared first, then gets the first answer with its Id. Questions
        /// with no matching answer end up null, not with a stale value.
        /// </summary>
        public static void SaveEnteredAnswersForFormCard(FormCard card, List<EnteredAnswer> enteredAnswers) {
            foreach(Question question in card.FormQuestions) {
                question.EnteredAnswer = null;
                foreach(EnteredAnswer enteredAnswer in enteredAnswers.Where(enteredAnswer => enteredAnswer.QuestionId == question.Id)) {
                    question.EnteredAnswer = enteredAnswer;
                    break;
                }
            }
            Model.ApplyEnteredAnswers(enteredAnswers);
            Engine.ScheduleSaveModelImmediately();
            Engine.ScheduleUberSync();
        }

        /// <summary>
        /// Parses the typed sum, checks it against the card's range and validates. Any
        /// ArgumentException, including the empty and out-of-range cases thrown here, shows the
        /// allowed min–max range. Other exceptions are logged as errors and show the same message.
        /// </summary>
        public static void CheckBonusCardEnteredSum(string enteredSum, BonusCard bonusCard) {
            try {
                if(string.IsNullOrEmpty (enteredSum)) {
                    throw new ArgumentException ("BonusCard sum is null or empty");
                }
                // Unless the multiplier is 100, the fraction is cut but the separator kept. For
                // example, "12.75" becomes "12." before parsing.
                if (enteredSum.Contains ("." ) && bonusCard.Multiplier != 100 ) {
                    enteredSum = enteredSum.Substring (0, enteredSum.IndexOf ("."  ) + 1);
                }
                // Same cut for a comma separator, so "12,5" becomes "12,".
                if (enteredSum.Contains ("," ) && bonusCard.Multiplier != 100 ) {
                    enteredSum = enteredSum.Substring (0, enteredSum.IndexOf ("," ) + 1);
                }
                PurchaseAmount purchaseAmount = new PurchaseAmount(enteredSum, bonusCard.Multiplier);
                if(!bonusCard.IsCorrectBonusCardSum(purchaseAmount)) {
                    throw new ArgumentException("BonusCard is out of range");
                }
                bonusCard.Validate(purchaseAmount);
            }catch(ArgumentException) {
                LpLogger.LOG_W("Invalid BonusCard sum: " + enteredSum);
                // The stored limits are converted with the card's multiplier before being put into
                // the user-facing range message.
                var purchaseMin = PurchaseAmount.IncreaseCurrencyRanc(bonusCard.PurchaseMin, bonusCard.Multiplier);
                var purchaseMax = PurchaseAmount.IncreaseCurrencyRanc(bonusCard.PurchaseMax, bonusCard.Multiplier);
                ApplicationMessage.CreateOkMessage(MessageLogicType.ValidationWrongPriceEntered, I18N.WRONG_PRICE(purchaseMin, purchaseMax));
            }catch(Exception e) {
                LpLogger.LOG_E("Cant validate BonusCard with sum: " + enteredSum, e);
				var purchaseMin = PurchaseAmount.IncreaseCurrencyRanc(bonusCard.PurchaseMin, bonusCard.Multiplier);
				var purchaseMax = PurchaseAmount.IncreaseCurrencyRanc(bonusCard.PurchaseMax, bonusCard.Multiplier);
                ApplicationMessage.CreateOkMessage(MessageLogicType.ValidationWrongPriceEntered, I18N.WRONG_PRICE(purchaseMin, purchaseMax));
            }
        }

        /// <summary>
        /// The points limit is checked before the purchase range, so an amount above AmountLimit
        /// shows the not-enough-points message even if it is also outside the range. Only
        /// ArgumentException from parsing is caught here; other exceptions reach the caller.
        /// </summary>
        public static void CheckPayWithPointsCardEnteredSum(string enteredSum, PayWithPointsCard payWithPointsCard) {
            try {
                PurchaseAmount purchaseAmount = new PurchaseAmount(enteredSum, payWithPointsCard.Multiplier);
                if(purchaseAmount.Amount > payWithPointsCard.AmountLimit) {
                    LpLogger.LOG_W("Entered more amount than can pay with points");
                    ApplicationMessage.CreateOkMessage(MessageLogicType.NotEnoughPointsToPay, I18N.NOT_ENOUTH_POINTS_TO_PAY);
                }else {
                    // Zero or negative amounts fail here even when PurchaseMin is 0 or lower.
                    if(purchaseAmount.Amount <= 0 || purchaseAmount.Amount < payWithPointsCard.PurchaseMin || purchaseAmount.Amount > payWithPointsCard.PurchaseMax) {
                        LpLogger.LOG_W("Entered incorrect amount: " + purchaseAmount);
                        var purchaseMin = PurchaseAmount.IncreaseCurrencyRanc(payWithPointsCard.PurchaseMin, payWithPointsCard.Multiplier);
						// The maximum shown is the lower of PurchaseMax and AmountLimit, so the
						// message never offers more than the points can cover.
						var purchaseMax = PurchaseAmount.IncreaseCurrencyRanc(Math.Min(payWithPointsCard.PurchaseMax, payWithPointsCard.AmountLimit), payWithPointsCard.Multiplier);
                        ApplicationMessage.CreateOkMessage(MessageLogicType.ValidationWrongPriceEntered, I18N.WRONG_PRICE(purchaseMin, purchaseMax));
                    }else {
                        // Validation is deferred until the user confirms the message, which states
                        // the points that will be spent for this amount.
                        ApplicationMessage.CreateProceedPayWithPointsMessage(String.Format (I18N.GET_PRESENT (payWithPointsCard.PointsToSpend(purchaseAmount.Amount))), ()=>{
                            payWithPointsCard.Validate(purchaseAmount);
                        });
                    }
                }
            }catch(ArgumentException) {
                LpLogger.LOG_W("Error parsing amount in pay-with-points: " + enteredSum);
                ApplicationMessage.CreateOkMessage(MessageLogicType.ValidationWrongPriceEntered, I18N.WRONG_PRICE_NO_DESCRIPTION);
            }
        }

        public static bool NeedToShowRateOnMarketMessage(int presentId) {
            // Asking is allowed only after more than one hour (3,600,000 ms) since first install,
            // by server time.
            bool canAsk = LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow) - Engine.Instance.Model.FirstInstallTimestamp > 3600000L;
            // For this one partner id the install-age wait is skipped. The other conditions below
            // still apply.
            if(LpBackend.Instance.PartnerId == 1579) {
                canAsk = true;
            }
            // The start present never triggers the request. It also needs the model's ask flag and
            // the leave-comment-in-market feature.
            return canAsk && presentId != Engine.Instance.Model.StartPresentId && Engine.Instance.Model.AskToLeaveMarketFeedback && IsFeatureActive("leave-comment-in-market");
        }

        public static bool IsNeedToShowCantGetPresentNow(int cardId) {
            // True only for the start present when it cannot be used now and a non-empty reason
            // exists to show the user.
            return cardId == Engine.Instance.Model.StartPresentId && !Engine.Instance.Model.CanUseStartPresentNow && !string.IsNullOrEmpty(Engine.Instance.Model.CantUseStartPresentReason);
        }

        #region Delivery Page
        /// <summary>
        /// Answers are saved before the network check, so they persist even when the order cannot
        /// be sent.
        /// </summary>
        public static void SaveDeliveryInfoAnswers(List<EnteredAnswer> enteredAnswers, List<Question> questions) {
            //Удаляем все дефолтные сохраненные ответы и применяем ввденные
            Model.ApplyDeliveryEnteredAnswers(enteredAnswers, questions);
            Engine.ScheduleSaveModelImmediately();
            // Stricter than the card handlers above: any state other than NormalConnection blocks
            // the order, not only NoInternetConnection.
            if(Engine.NetworkState != NetworkState.NormalConnection) {
                ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue, I18N.INET_REQUIRED_TO_CONTINUE);
            }else {
				if (Engine.Instance.Model.Menu.Type == Backend.ModelFolder.Menu.DeliveryType.DeliveryOk) {
					// Delivery orders below the menu's minimal amount are refused before any
					// confirmation is asked.
					if (Engine.Instance.Model.Menu.MinimalDeliveryOrderAmount > Engine.Instance.Model.Menu.TotalPrice()) {
						ApplicationMessage.CreateOkMessage (MessageLogicType.DeliveryUnavailableMinimalOrder, 
						                                   I18N.DELIVERY_UNVAILABLE_MINIMAL_ORDER);
					} else {
						ApplicationMessage.CreateConfirmDeliveryOrderMessage (I18N.CONFIRM_DELIVERY_ORDER, DeliveryOkClicked);
					}
				} else if (Engine.Instance.Model.Menu.Type == Backend.ModelFolder.Menu.DeliveryType.PickUp) {
					ApplicationMessage.CreateConfirmDeliveryOrderMessage (I18N.CONFIRM_PICKUP_ORDER, DeliveryOkClicked);
				}
            }
        }

        /// <summary>
        /// Runs on confirmation: queues the order-sending task and shows a checkout indicator while
        /// it runs.
        /// </summary>
        private static void DeliveryOkClicked() {
            Engine.ScheduleTaskImmediately(new SendDeliveryOrderTask());
            LpBackend.Instance.Frontend.ShowLoadingIndicator(I18N.CHECKOUT_PERFORMING);
        }
        #endregion Delivery Page

        /// <summary>
        /// Treats value as a total count split into two-digit groups by 60. For example, 125 gives
        /// "02:05" and 59 gives "00:59".
        /// </summary>
        public static string FormatTime(int value) {
            return string.Format("{0:00}:{1:00}", value / 60, value % 60);
        }

		public enum CardType {
			Visa = 0, MasterCard = 1, Maestro = 2, Unknown = 3,
		}

		/// <summary>
		/// Luhn checksum over the digits only; spaces and dashes are skipped. Null or empty returns
		/// false, while a non-empty string with no digits sums to 0 and returns true.
		/// </summary>
		public static bool LuhnCheck(string creditCardNumber) {
			if (string.IsNullOrEmpty (creditCardNumber)) {
				return false;
			}
			// Digits are walked from the right; every second one is doubled, and e/10 + e%10 adds
			// the digits of each value. For "79927398713", the reversed digits
			// 3,1,7,8,9,3,7,2,9,9,7 become 3,2,7,16,9,6,7,4,9,18,7, whose digit sums total 70, so
			// the number passes.
			return creditCardNumber
				.Where (e => e >= '0' && e <= '9')
				.Reverse ()
				.Select ((e, i) => ((int)e - 48) * (i % 2 == 0 ? 1 : 2))
				.Sum ((e) => e / 10 + e % 10) % 10 == 0;
		}

		/// <summary>
		/// Looks only at the first character, so a leading space or sign gives Unknown.
		/// </summary>
		public static CardType GetCardType(string cardNumber) {
			if (Regex.IsMatch(cardNumber, "^4")) {
				return CardType.Visa;
			}
			if (Regex.IsMatch(cardNumber, "^5")) {
				return CardType.MasterCard;
			}
			if (Regex.IsMatch(cardNumber, "^6")) {
				return CardType.Maestro;
			}
			return CardType.Unknown;
		}

        public static void OnClickedBillPaymentCardOnMainScreen(BillPaymentCard billPaymentCard) {
            // The indicator is shown before the bill request is queued, keyed by the card's Id.
            LpBackend.Instance.Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
            Engine.ScheduleTaskImmediately(new GetBillsTask(billPaymentCard.Id));
        }

        /// <summary>
        /// Plain-text payloads are shown in-app when the engine runs, else as a local notification.
        /// JSON payloads must be a flat string-to-string object with "type". Only "notification" is
        /// handled; other types are ignored.
        /// </summary>
        public static void OnPushMessageArrived(String message) {
            if(!IsJson(message)) {
                if(Engine.IsRunning()) {
                    LpBackend.Instance.Analytics.GoogleAnalytics.PUSH_NOTIFICATION_CAME(message);
                    LpBackend.Instance.PushMessageReceivedWhileAppOpened(message);
                }else {
                    CreateLocalNotification(message);
                }
                return;
            }
            // The dictionary indexer throws when a key is missing, so "type", "msg" and "id" must
            // all be present for a notification.
            Dictionary<String, String> messageDictionary = JsonConvert.DeserializeObject<Dictionary<String, String>>(message);
            String type = messageDictionary["type"];
            switch(type) {
                case "notification":
                    String msg = messageDictionary["msg"];
                    String apsId = messageDictionary["id"];
                    if(messageDictionary.ContainsKey("ttl")) {
                        long ttl = Convert.ToInt64(messageDictionary["ttl"]);
                    }
                    // card-id is optional; -1 marks a notification with no card attached.
                    var cardId = messageDictionary.ContainsKey("card-id") ? Convert.ToInt32(messageDictionary["card-id"]) : -1;
                    if (messageDictionary.ContainsKey("img")) {
                        String img = messageDictionary["img"];
                    }
                    if(Engine.IsRunning()) {
                        LpBackend.Instance.Analytics.GoogleAnalytics.PUSH_NOTIFICATION_CAME(msg);
                        LpBackend.Instance.PushMessageReceivedWhileAppOpened(msg);
                    }else {
						// With the engine stopped, the last cached model stands in for the live
						// one to find the card and client id.
						var model = ModelCache.LoadModelAsObject();
                        if(cardId == -1) {
                            // The local notification receives the whole raw JSON string, not only
                            // the msg field.
                            CreateLocalNotification(message);
                        } else {
                            var card = model.AllCards.FirstOrDefault (c => c.Id == cardId);
                            // The card's big-image bytes are attached when the card is found,
                            // otherwise null is passed.
                            var image = card != null ? card.BigImage.Image : null;
                            if (card != null && card.BigImage.IsLoaded ()) {
                            }
                            CreateLocalNotification (message, card, image);
                            var task = new global::Backend.TasksFolder.PushReceivedTask(apsId, model.ClientId);
                            // The receipt task runs on the thread pool and is not awaited, so its
                            // failure does not reach this method.
                            System.Threading.Tasks.Task.Run (() => task.DoActions());
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Card and image are optional, so plain-text and card-less pushes use the same frontend
        /// call.
        /// </summary>
        static void CreateLocalNotification(string message, AbstractCard card = null, byte[] imageBytes = null)
        {
			global::Frontend.LpFrontend.CreateLocalNotification (message, card, imageBytes);
        }

        /// <summary>
        /// A shape test, not a parse: after trimming, the text must start and end with matching
        /// braces or brackets. So "{abc}" counts as JSON and then fails later in DeserializeObject.
        /// </summary>
        private static bool IsJson(string input) {
            input = input.Trim();
            return input.StartsWith("{") && input.EndsWith("}") || input.StartsWith("[") && input.EndsWith("]");
        }
    }
}
