/*
 * Handles user actions on the card-related screens of the loyalty backend: opening a card from the
 * main screen, submitting form cards, entering sums, leaving validation screens, redeeming
 * presents and debug-screen commands. Most handlers first report the press to Engine analytics,
 * then either hand off to an LpBackendUtils helper, raise an ApplicationMessage dialog, ask
 * Frontend to show a screen, or schedule a task on Engine. Handlers share CurrentShowingCard,
 * LastObjectId and _lastDoneButtonTimestamp; the last one debounces the Done buttons of the
 * validation screens and is common to all three of them. Present redemption usually takes two
 * calls: OnClickedGetPresentOnPresentScreen runs the checks and raises a confirmation message, and
 * that message's proceed button reaches one of the OnClickedProceed... methods, which calls
 * Validate or TeaspoonValidate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BackendLibrary.Backend.Blackbox;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.CacheFolder;
using BackendLibrary.Frontend;
using BackendLibrary.LogFolder;
using BackendLibrary.QuestionProxy;
using BackendLibrary.Utils.i18n;

namespace BackendLibrary
{
    public partial class LpBackend
    {
        /// <summary>
        /// Looks the card up, records it as current and opened, saves the model, reports the open,
        /// then passes the card to the handler for the first type test that matches. An unknown id
        /// or an unmatched type logs an error and schedules a main-screen refresh instead.
        /// </summary>
        public void OnClickedCardOnMainScreen(int cardId)
        {
            Card card = GetCard(cardId);

            // A card id missing from the model is not opened; the refresh task is scheduled so the
            // main screen can be redrawn from the current model.
            if (card == null)
            {
                LpLogger.LOG_E("OnClickedCardOnMainScreen(): card " + cardId + " not found");
                Engine.ScheduleTaskImmediately(new RefreshMainScreenTask());
                return;
            }

            // Set before the type dispatch, so it is updated even when the type turns out to be
            // unknown and the method falls through to the refresh.
            CurrentShowingCard = card;

            // The big image is queued at high priority only when the card has one and it is not
            // loaded yet, so repeated opens do not reload it.
            if (card.BigImage != null && !card.BigImage.IsLoaded())
            {
                Engine.ScheduleHighPriorityLoadLpImage(card.BigImage);
            }

            // WasOpened is saved at once rather than on a later save, so the opened state is
            // written before any type handler runs.
            card.WasOpened = true;
            Engine.ScheduleSaveModelImmediately();

            LastObjectId = cardId;
            Engine.Instance.Analytics.CARD_OPENED(card);

            // The first matching `is` test wins and returns. If any of these card types derives
            // from another, the derived type must be tested before its base or the base handler
            // would take it.
            if (card is BonusCard)
            {
                LpBackendUtils.OnClickedBonusCardOnMainScreen(card as BonusCard);
                return;
            }
            if (card is DiscountCard)
            {
                LpBackendUtils.OnClickedDiscountCardOnMainScreen(card as DiscountCard);
                return;
            }
            if (card is PayWithPointsCard)
            {
                LpBackendUtils.OnClickedPayWithPointsCardOnMainScreen(card as PayWithPointsCard);
                return;
            }
            if (card is Present)
            {
                LpBackendUtils.OnClickedPresentOnMainScreen(card as Present);
                return;
            }
            if (card is Offer)
            {
                LpBackendUtils.OnClickedOfferOnMainScreen(card as Offer);
                return;
            }
            if (card is MakeCallCard)
            {
                LpBackendUtils.OnClickedMakeCallCardOnMainScreen(card as MakeCallCard);
                return;
            }
            if (card is OpenUrlCard)
            {
                LpBackendUtils.OnClickedOpenUrlCardOnMainScreen(card as OpenUrlCard);
                return;
            }
            if (card is InviteFriendCard)
            {
                LpBackendUtils.OnClickedInviteFriendCardOnMainScreen(card as InviteFriendCard);
                return;
            }
            if (card is FollowGroupFacebookCard)
            {
                LpBackendUtils.OnClickedFollowGroupFacebookCardOnMainScreen(card as FollowGroupFacebookCard);
                return;
            }
            if (card is FollowGroupVkontakteCard)
            {
                LpBackendUtils.OnClickedFollowGroupVkontakteCardOnMainScreen(card as FollowGroupVkontakteCard);
                return;
            }
            if (card is PosOnMapCard)
            {
                LpBackendUtils.OnClickedPosOnMapCardOnMainScreen(card as PosOnMapCard);
                return;
            }
            if (card is EnterPromoCodeCard)
            {
                LpBackendUtils.OnClickedEnterPromoCodeCardOnMainScreen(card as EnterPromoCodeCard);
                return;
            }
            if (card is AddReviewTripadvisorCard)
            {
                LpBackendUtils.OnClickedAddReviewTripadvisorCardOnMainScreen(card as AddReviewTripadvisorCard);
                return;
            }
            if (card is PayBySmsCard)
            {
                LpBackendUtils.OnClickedPayBySmsCardOnMainScreen(card as PayBySmsCard);
                return;
            }
            if (card is ShowMenuCard)
            {
                LpBackendUtils.OnClickedMenuCardOnMainScreen(card as ShowMenuCard);
                return;
            }
            // This handler is the only one that takes no card argument.
            if (card is ShowGiftCertificatesCard)
            {
                LpBackendUtils.OnClickedShowGiftCertificatesCardOnMainScreen();
                return;
            }
            if (card is ShowQRCodeCard)
            {
                LpBackendUtils.OnClickedShowQRCodeCardOnMainScreen(card as ShowQRCodeCard);
                return;
            }
            // Feedback form cards do not go through LpBackendUtils; they raise the leave-feedback
            // message using the partner's configured text.
            if (card is ShowFeedbackFormCard)
            {
                ApplicationMessage.CreateLeaveFeedbackAfterBonusCardValidationMessage(
                    BackendLibrary.Backend.EngineFolder.Engine.Instance.Model.PartnerInfo.
                        TextLeaveFeedbackAfterBonusCardValidation);
                return;
            }
            if (card is FormCard)
            {
                LpBackendUtils.OnClickedFormCardOnMainScreen(card as FormCard);
                return;
            }
            if (card is BillPaymentCard)
            {
                LpBackendUtils.OnClickedBillPaymentCardOnMainScreen(card as BillPaymentCard);
                return;
            }

            // Reached only by card types that none of the tests above match.
            LpLogger.LOG_E("OnClickedCardOnMainScreen(): Unknown type of card " + cardId);
            Engine.ScheduleTaskImmediately(new RefreshMainScreenTask());
        }

        /// <summary>
        /// Reports the press, then checks the answers against the card's FormQuestions. Only when
        /// CheckAnswers passes are the answers saved, personal info flagged as unsent, a loading
        /// indicator shown and SendFormCardAnswersTask scheduled; otherwise nothing further happens
        /// here.
        /// </summary>
        public void OnClickedSubmitButtonOnFormCardScreen(FormCard card, List<IQuestionProxy> answers)
        {
            try
            {
                Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.FormCardScreen, card.SubmitButtonText,
                    new AnalyticsOption(AnalyticsOption.ButtonText, card.SubmitButtonText));

                if (CheckAnswers(answers, card.FormQuestions))
                {
                    Engine.Instance.Model.HasUnsentPersonalInfo = true;
                    // Answers are taken in the order of the answers list, one GetAnswer result per
                    // question proxy.
                    var enteredAnswers = answers.Select(questionProxy => questionProxy.GetAnswer()).ToList();
                    LpBackendUtils.SaveEnteredAnswersForFormCard(card, enteredAnswers);

                    Frontend.ShowLoadingIndicator(card.FormProcessingText);
                    Engine.ScheduleTaskImmediately(new SendFormCardAnswersTask(card));
                }
            }
            catch (Exception ex)
            {
                // Hides the loading indicator in case the failure happened after it was shown, so
                // the screen is not left blocked by it.
                LpLogger.LOG_E("Cant submit answers of form card", ex);
                Frontend.HideLoadingIndicator();
            }
        }

        public void OnClickedBackButtonOnPayWithPointsScreenIphone()
        {
            // Analytics receives the key of the localized BACK text, while the option carries the
            // text itself.
            Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.PayWithPointsCardScreen,
                I18N.GetKeyByValue(I18N.BACK), new AnalyticsOption(AnalyticsOption.ButtonText, I18N.BACK));

            // Returns to the pay-with-points screen for the model's PayWithPointsCard, not for
            // whatever card was open before.
            LastObjectId = Engine.Instance.Model.PayWithPointsCard.Id;
            Frontend.ShowPayWithPointsCardScreen(Engine.Instance.Model.PayWithPointsCard);
        }

        public void OnClickedNextButtonOnSumInputScreen(string enteredSum, Card card)
        {
            Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.SumInputScreen,
                I18N.GetKeyByValue(I18N.NEXT),
                new AnalyticsOption(AnalyticsOption.ButtonText, I18N.NEXT));

            // Only bonus cards and pay-with-points cards have a sum check; for any other card type
            // only the analytics event is sent.
            if (card is BonusCard)
            {
                LpBackendUtils.CheckBonusCardEnteredSum(enteredSum, card as BonusCard);
            }
            else if (card is PayWithPointsCard)
            {
                LpBackendUtils.CheckPayWithPointsCardEnteredSum(enteredSum, card as PayWithPointsCard);
            }
        }

        public void OnClickedDoneButtonOnPayWithPointsCardValidationScreen()
        {
            // Ignores a tap that comes less than 1000 ms after the previous accepted Done tap on
            // any validation screen. The timestamp is not refreshed on an ignored tap: taps at 0,
            // 700 and 1200 ms give accept, ignore, accept.
            if (BackendLibrary.Backend.EngineFolder.LpDateTime.DateTimeTotalMillis(BackendLibrary.Backend.EngineFolder.LpDateTime.Now) - _lastDoneButtonTimestamp < 1000L)
            {
                LpLogger.LOG_W("Multiply clicks on redeem button detected");
                return;
            }
            _lastDoneButtonTimestamp = BackendLibrary.Backend.EngineFolder.LpDateTime.DateTimeTotalMillis(BackendLibrary.Backend.EngineFolder.LpDateTime.Now);

            Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.PayWithPointsCardValidationScreen,
                I18N.GetKeyByValue(I18N.DONE), new AnalyticsOption(AnalyticsOption.ButtonText, I18N.DONE));

            // Leaving the screen clears the validation flag and schedules a full sync before the
            // main screen is shown.
            Engine.IsOnValidationScreen = false;
            Engine.ScheduleUberSync();
            Frontend.ShowMainScreen();
        }

        public void OnClickedDoneButtonOnBonusCardValidationScreen()
        {
            // The bonus card window is 500 ms and, unlike the other Done handlers, an ignored tap
            // also refreshes the timestamp, so a steady burst keeps being ignored. Taps at 0, 400,
            // 800 and 1400 ms: 400 and 800 are ignored (each under 500 after the previous tap),
            // 1400 is 600 after 800 and is accepted.
            if (BackendLibrary.Backend.EngineFolder.LpDateTime.DateTimeTotalMillis(BackendLibrary.Backend.EngineFolder.LpDateTime.Now) - _lastDoneButtonTimestamp < 500L)
            {
                LpLogger.LOG_W("Multiply clicks on redeem button detected");
                _lastDoneButtonTimestamp = BackendLibrary.Backend.EngineFolder.LpDateTime.DateTimeTotalMillis(BackendLibrary.Backend.EngineFolder.LpDateTime.Now);
                return;
            }
            _lastDoneButtonTimestamp = BackendLibrary.Backend.EngineFolder.LpDateTime.DateTimeTotalMillis(BackendLibrary.Backend.EngineFolder.LpDateTime.Now);

            Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.BonusCardValidationScreen,
                I18N.GetKeyByValue(I18N.DONE), new AnalyticsOption(AnalyticsOption.ButtonText, I18N.DONE));

            // With the teaspoon feature on and simple cards still pending validation, the exit
            // runs only from the confirmation message's callback; otherwise the screen is left at
            // once.
            if (IsFeatureActive("teaspoon-integration") && Engine.TeaspoonSimpleCardsCountToValidateWithBonusCard > 0)
            {
                ApplicationMessage.CreateTeaspoonLeaveValidationMessage(delegate { OnExitFromBonusCardValidationScreen(); });
            }
            else
            {
                OnExitFromBonusCardValidationScreen();
            }
        }

        public void OnClickedSubmitButtonOnFeedbackMessagebox(string text, int grade, FeedbackType feedbackType, int ccid)
        {
            // A grade of 0 is rejected silently: nothing is recorded and the current feedback
            // message stays on the main screen.
            if (grade == 0)
            {
                return;
            }

            // The feedback message is cleared and the main screen redrawn before the record is
            // added and the thank-you popup is shown.
            Engine.Instance.Model.CurrentFeedbackMessage = null;
            Frontend.UpdateMainScreen();

            Engine.AddFeedbackRecord(text, grade, feedbackType, ccid);
            Frontend.ShowPopup(I18N.FEEDBACK_AFTER_BC_THANK_YOU);
        }

        public void OnClickedDoneButtonOnDiscountCardValidationScreen()
        {
            // Same 1000 ms debounce as the pay-with-points Done button, sharing the same
            // timestamp.
            if (BackendLibrary.Backend.EngineFolder.LpDateTime.DateTimeTotalMillis(BackendLibrary.Backend.EngineFolder.LpDateTime.Now) - _lastDoneButtonTimestamp < 1000L)
            {
                LpLogger.LOG_W("Multiply clicks on redeem button detected");
                return;
            }
            _lastDoneButtonTimestamp = BackendLibrary.Backend.EngineFolder.LpDateTime.DateTimeTotalMillis(BackendLibrary.Backend.EngineFolder.LpDateTime.Now);

            Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.DiscountCardValidationScreen,
                I18N.GetKeyByValue(I18N.DONE), new AnalyticsOption(AnalyticsOption.ButtonText, I18N.DONE));

            OnExitFromDiscountCardValidationScreen();
        }

        public void OnClickedBackButtonOnCouponScreenIphone()
        {
            // The back press from the coupon screen is reported against the generic card screen
            // type.
            Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.CardScreen,
                I18N.GetKeyByValue(I18N.BACK), new AnalyticsOption(AnalyticsOption.ButtonText, I18N.BACK));

            Frontend.ShowMainScreen();
        }

        /// <summary>
        /// Runs the redemption checks in a fixed order, and the first one that fails shows its
        /// message and stops: the present exists, the device is not offline too long and the last
        /// sync is recent enough, points cover the price, validation info exists, and the
        /// start-present rule allows use. Then the feature flags pick the confirmation flow.
        /// </summary>
        public void OnClickedGetPresentOnPresentScreen(int presentId)
        {
            try
            {
                Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.PresentScreen,
                    I18N.GetKeyByValue(I18N.REDEEM), new AnalyticsOption(AnalyticsOption.ButtonText, I18N.REDEEM));

                var present = Engine.Instance.Model.GetCard(presentId) as Present;
                if (present == null)
                {
                    LpLogger.LOG_E("Try to validate present but present is null: id = " + presentId);
                    Frontend.ShowMainScreen();
                    return;
                }

                // Sync age matters only for presents with a positive enable-interval begin
                // timestamp. Such a present is blocked when more than one hour (3,600,000 ms) has
                // passed, on the server clock, since the last server sync; e.g. a gap of 4,000,000
                // ms shows the offline message.
                var isLastSyncTooOld = present.PresentUseConditionEnableIntervalBeginTimestamp > 0 &&
                                       LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow) -
                                       Engine.Instance.Model.LastSyncTimestampServer > TimeSpan.FromHours(1).TotalMilliseconds;

                if (LpBackendUtils.IsOfflineTooLong() || isLastSyncTooOld)
                {
                    ShowOfflineTooLongMessage();
                    return;
                }
                // Compares the point balance with the present price; the message shows the price
                // needed.
                if (Engine.Instance.Model.GetPointsAmount() < present.GetPrice())
                {
                    LpLogger.LOG_I("Not enough points to validate present. Points: " +
                                   Engine.Instance.Model.GetPointsAmount() + ", PresentPrice: " +
                                   present.GetPrice());
                    ApplicationMessage.CreateOkMessage(MessageLogicType.NotEnoughPointsForPresent, I18N.NOT_ENOUGH_POINTS(present.GetPrice()));
                    return;
                }
                // A present without validation info, or whose digital code is "0", is moved from
                // shown to hidden cards and the model is saved at once, instead of being redeemed.
                if (present.ValidationInfo == null || present.DigitalValidationCode == "0")
                {
                    LpLogger.LOG_W("Present validation info is null, id = " + present.Id);
                    ApplicationMessage.CreateOkMessage(MessageLogicType.AllValidationCodesFailedUp,
                        I18N.FAILED_UP_ALL_TEN_VALIDATION_CODES);
                    Engine.Instance.Model.MoveCardFromShownToHidden(present);
                    Engine.ScheduleSaveModelImmediately();
                    return;
                }
                // For the start present when it cannot be used now, the stored reason is shown if
                // it is non-empty; an empty reason returns without any dialog.
                if (presentId == Engine.Instance.Model.StartPresentId && !Engine.Instance.Model.CanUseStartPresentNow)
                {
                    var reason = Engine.Instance.Model.CantUseStartPresentReason;
                    LpLogger.LOG_I("Can't validate present now: " + reason);
                    if (string.IsNullOrEmpty(reason))
                        return;

                    ApplicationMessage.CreateOkMessage(MessageLogicType.CantUseStartPresentReason, reason);
                }
                else if (IsFeatureActive("remote-validation"))
                {
                    ApplicationMessage.CreateRedeemRemotePresentMessage(present);
                }
                else if (IsFeatureActive("teaspoon-integration"))
                {
                    // If a pending validation for this card already exists, a different message is
                    // raised first; its OK handler,
                    // OnClickedOkButtonOnTeaspoonRedeemAnotherPresent, then raises the normal
                    // teaspoon message.
                    if (Engine.Instance.Model.PendingsToValidateWithBonuscard.Any(pending => pending.CardId == present.Id))
                    {
                        ApplicationMessage.CreateRedeemAnotherOnePresentTeaspoonMessage(present);
                    }
                    else
                    {
                        ApplicationMessage.CreateRedeemTeaspoonMessage(present);
                    }
                }
                else if (present.IsCardForPoints())
                {
                    ApplicationMessage.CreateRedeemPresentMessage(present);
                }
                else
                {
                    OnClickedProceedButtonOnRedeemMessageBoxOnPresentScreen(present.Id);
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged; the screen is left as it is.
                LpLogger.LOG_E("Cant do backend functions on GetPresentButton", ex);
            }
        }

        /// <summary>
        /// Called from the redeem confirmation. The present is fetched again by id, and a missing
        /// one returns the user to the main screen. Validate gets false here, while the
        /// remote-validation handler passes true.
        /// </summary>
        public void OnClickedProceedButtonOnRedeemMessageBoxOnPresentScreen(int presentId)
        {
            var present = Engine.Instance.Model.GetCard(presentId) as Present;
            if (present == null)
            {
                LpLogger.LOG_E("OnClickedProceedButtonOnRedeemMessageBoxOnPresentScreen() present is null: id = " + presentId);
                Frontend.ShowMainScreen();
                return;
            }

            present.Validate(false);
        }

        public void OnClickedProceedButtonOnTeaspoonRedeemMessageBoxOnPresentScreen(int presentId)
        {
            // Unlike the other proceed handlers, a missing present here only logs and stays on the
            // current screen.
            var present = Engine.Instance.Model.GetCard(presentId) as Present;

            if (present == null)
            {
                LpLogger.LOG_E("OnClickedProceedButtonOnTeaspoonRedeemMessageBoxOnPresentScreen(): present is null: id = " + presentId);
                return;
            }

            present.TeaspoonValidate();
        }

        public void OnClickedOkButtonOnTeaspoonRedeemAnotherPresent(int presentId)
        {
            // The card is looked up and cast without a null check, and the result is passed to the
            // message unchanged.
            ApplicationMessage.CreateRedeemTeaspoonMessage(Engine.Instance.Model.GetCard(presentId) as Present);
        }

        public void OnClickedProceedButtonOnRedeemRemoteMessageBoxOnPresentScreen(int presentId)
        {
            var present = Engine.Instance.Model.GetCard(presentId) as Present;
            if (present == null)
            {
                LpLogger.LOG_E("OnClickedProceedButtonOnRedeemRemoteMessageBoxOnPresentScreen(): present is null: id = " + presentId);
                Frontend.ShowMainScreen();
                return;
            }

            // The success message is raised right after Validate(true) returns.
            present.Validate(true);
            ApplicationMessage.CreateRedeemPresentSuccessMessage();
        }

        public void OnClickedDoneButtonOnPresentValidationScreen(int presentId)
        {
            // Done on the present validation screen does not leave directly; it raises a
            // confirmation message for this present id.
            Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.CardValidationScreen,
                I18N.GetKeyByValue(I18N.DONE), new AnalyticsOption(AnalyticsOption.ButtonText, I18N.DONE));

            ApplicationMessage.CreateLeavePresentValidationMessage(presentId);
        }

        /// <summary>
        /// Opens sum input for the model's PayWithPointsCard. hasMultiplier is true whenever
        /// Multiplier is not 1. The prompt is built with two formats: the currency limit goes into
        /// the partner's CurrencyFormat, and that text goes into SumEnterText. E.g. format "{0} $",
        /// limit 50 and SumEnterText "Up to {0}" give "Up to 50 $".
        /// </summary>
        public void OnClickedToPayWithPoints()
        {
            Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.PayWithPointsCardScreen,
                I18N.GetKeyByValue(I18N.REDEEM), new AnalyticsOption(AnalyticsOption.ButtonText, I18N.REDEEM));

            var hasMultiplier = Engine.Instance.Model.PayWithPointsCard.Multiplier != 1;
            var card = Engine.Instance.Model.PayWithPointsCard;
            var singlePartText = string.Format(Engine.Instance.Model.PartnerInfo.CurrencyFormat, Engine.Instance.Model.PayWithPointsCard.PriceInCurrencyLimit);
            var message = string.Format(Engine.Instance.Model.PayWithPointsCard.SumEnterText, singlePartText);
            Frontend.ShowSumInputScreen(hasMultiplier, message, card);
        }

        public void OnClickedTryAgainButtonOnFailedUpScreen()
        {
            Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.Default,
                I18N.GetKeyByValue(I18N.TRY_AGAIN), new AnalyticsOption(AnalyticsOption.ButtonText, I18N.TRY_AGAIN));

            // Try again restarts the whole engine rather than repeating a single step.
            Engine.Instance.Restart();
        }

        public void OnClickedClearCacheOnDebugScreen()
        {
            Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.DebugScreen, "CLEAR_CACHE");

            FailEventsHandler.ClearCacheFromDebug();
        }

        public void OnClickedSendLogsOnDebugScreen()
        {
            Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.DebugScreen, "SEND_LOGS");
            // Scheduled with immediate priority so the logs are sent without waiting for other
            // scheduled work.
            Engine.ScheduleTaskImmediately(new SendLogsTask(true, false));
        }

        public void OnClickedDoSyncOnDebugScreen()
        {
            Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.DebugScreen, "DO_SYNC");
            // Runs a sync right away from the debug screen, independent of the normal sync
            // schedule.
            Engine.ScheduleTaskImmediately(new SyncTask(false, null));
        }

        public void OnClickedChangePersistenceFieldsOnDebugScreen(string server, int partnerId)
        {
            Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.DebugScreen, "CHANGE_PERSISTENCE_FIELDS");

            // The device id is removed from the keychain and the partner id and server URL are
            // replaced before the cache is cleared, so the new values are already in place when
            // ClearCacheFromDebug runs.
            ModelCache.DeleteDeviceIdKeychain();
            Engine.Instance.PersistenceFields.PartnerId = partnerId;
            Engine.Instance.PersistenceFields.ServerUrl = server;

            FailEventsHandler.ClearCacheFromDebug();
        }
    }
}
