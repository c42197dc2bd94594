/*
 * Builds the application's own dialogs. Each public factory picks a logic type, texts and button
 * actions, and wraps them in an ApplicationMessage. Show then attaches a frontend view and queues
 * the message in Engine.Instance.MessageCenter. Positive actions receive the message, so they can
 * read what the user typed or chose from its FrontendMessage. The promo-code dialogs share the
 * static _afterPromoCode callback: CreateAskPromoCodeMessage sets it and
 * CreateWrongPromoCodeMessage reuses it. ServerMessage also calls CreateFrontendMessage to pick a
 * view from VisualType and LogicType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.PaymentProcessing.Internal;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Frontend;
using BackendLibrary.Utils.i18n;

namespace BackendLibrary.Backend.Utils.Messages
{
    /// <summary>
    /// Dialogs of the application itself: each factory builds one and hands it to MessageCenter.
    /// </summary>
    public class ApplicationMessage : Message
    {
        /// <summary>
        /// Callback that runs when the promo-code flow ends, both on cancel and as each
        /// CheckPromoCodeTask callback argument. One static slot is shared by all promo-code
        /// dialogs, so a later CreateAskPromoCodeMessage replaces it. The cancel button reads it at
        /// click time, while a scheduled task gets the value that was current when it was
        /// scheduled.
        /// </summary>
        private static Action _afterPromoCode;

        /// <summary>
        /// Option texts for a selection dialog, set by ShowSelection; the chosen text is mapped
        /// back to its index in this list.
        /// </summary>
        public List<string> Answers;
        /// <summary>
        /// Districts offered by the smart city dialog, set by CreateSelectCityMessage.
        /// </summary>
        public List<District> Districts;

        /// <summary>
        /// The positive action goes to base as null and is attached afterwards as a closure over
        /// this. A constructor initializer cannot reference this, and the action needs the message
        /// to read its FrontendMessage. A null negative action leaves no negative callback, while
        /// its button text is still passed.
        /// </summary>
        private ApplicationMessage(MessageLogicType logicType, MessageVisualType visualType, string text, string positiveButtonText,
            Action<ApplicationMessage> positive, string negativeButtonText = null, Action negative = null)
            : base(text, positiveButtonText, negativeButtonText, null, negative == null ? null : new NegativeButtonClick(negative), logicType)
        {
            VisualType = visualType;
            if (positive != null)
            {
                PositiveButtonCallback = () => positive(this);
            }
        }

        internal static IMessage CreateFrontendMessage(Message message)
        {
            IFrontend frontend = LpBackend.Instance.Frontend;
            // Chooses the frontend view by VisualType. BadgePoints splits further on LogicType:
            // ServerPointsOnly gets the points-only view and any other logic type gets points with
            // text. Any visual type without a case, PlainTextMessage included, falls to the plain
            // text view.
            switch (message.VisualType)
            {
                case MessageVisualType.BadgePoints:
                    return message.LogicType == MessageLogicType.ServerPointsOnly
                        ? frontend.CreatePointsOnlyMessage(message)
                        : frontend.CreatePointsWithTextMessage(message);
                case MessageVisualType.MessageWithTextField:
                    return frontend.CreateMessageWithTextField(message);
                case MessageVisualType.MessageWithSelection:
                    return frontend.CreateMessageWithSelection(message);
                case MessageVisualType.MessageWithStarsAndTextField:
                    return frontend.CreateMessageWithStarsAndTextField(message);
                case MessageVisualType.SmartSelectDistrictMessage:
                    // The cast requires an ApplicationMessage, the class that carries Districts;
                    // any other Message with this visual type throws InvalidCastException.
                    return frontend.CreateSmartSelectDistrictMessage((ApplicationMessage) message);
                default:
                    return frontend.CreatePlainTextMessage(message);
            }
        }

        /// <summary>
        /// The frontend view is created before the message is queued, so MessageCenter and every
        /// positive action find FrontendMessage set. CreateSelectCityMessage also reads it right
        /// after this call.
        /// </summary>
        private static void Show(ApplicationMessage message)
        {
            message.FrontendMessage = CreateFrontendMessage(message);
            Engine.Instance.MessageCenter.AddMessage(message);
        }

        private static void ShowPlain(MessageLogicType logicType, string text, string positiveButtonText, Action positive,
            string negativeButtonText = null, Action negative = null)
        {
            // A null positive action stays null, so no PositiveButtonCallback is set; otherwise
            // the parameterless action is wrapped to ignore the message argument.
            Show(new ApplicationMessage(logicType, MessageVisualType.PlainTextMessage, text, positiveButtonText,
                positive == null ? null : message => positive(), negativeButtonText, negative));
        }

        private static void ShowSelection(MessageLogicType logicType, string text, List<string> answers, string positiveButtonText,
            string negativeButtonText, Action onCancel, Action<int> onSelected)
        {
            // On confirm, the selected text is looked up with IndexOf. Duplicate texts resolve to
            // the first match, and a text absent from answers yields -1. Example: answers [A, B]
            // with B selected calls onSelected(1).
            Show(new ApplicationMessage(logicType, MessageVisualType.MessageWithSelection, text, positiveButtonText,
                message => onSelected(answers.IndexOf(((IMessageSelectAnswer) message.FrontendMessage).GetSelectorAnswer())),
                negativeButtonText, onCancel) { Answers = answers });
        }

        private static void ShowPromoCode(MessageLogicType logicType, string text)
        {
            Show(new ApplicationMessage(logicType, MessageVisualType.MessageWithTextField, text, I18N.OK, message =>
            {
                // Surrounding whitespace is trimmed first, so " 1234 " is validated as "1234".
                string promoCode = ((IMessageWithTextField) message.FrontendMessage).GetTextFieldAnswer().Trim();
                if (!Engine.IsCorrectPromoCode(promoCode))
                {
                    // A rejected code reopens the same dialog with the PleaseEnterPromoCode logic
                    // type and the original text, so the prompt repeats until a code passes or the
                    // user cancels.
                    ShowPromoCode(MessageLogicType.PleaseEnterPromoCode, text);
                    return;
                }
                // Convert.ToInt32 throws on non-numeric or out-of-range text, so this relies on
                // IsCorrectPromoCode having rejected such input. The model is saved before the
                // check task is scheduled.
                Engine.Instance.Model.EnteredPromoCode = Convert.ToInt32(promoCode);
                Engine.ScheduleSaveModelImmediately();
                // The same delegate fills all three callback arguments of the task, so each
                // continues with the callback given to CreateAskPromoCodeMessage.
                Engine.ScheduleTaskImmediately(new CheckPromoCodeTask(false, _afterPromoCode, _afterPromoCode, _afterPromoCode));
            }, I18N.CANCEL, () => _afterPromoCode()));
        }

        public static void CreateOkMessage(MessageLogicType logicType, string text, Action action = null)
        {
            ShowPlain(logicType, text, I18N.OK, action);
        }

        public static void CreateAskPromoCodeMessage(string text, Action onCancel)
        {
            // Stored before the dialog is shown, since its cancel button and the later check task
            // both read it.
            _afterPromoCode = onCancel;
            ShowPromoCode(MessageLogicType.AskAboutPromoCode, text);
        }

        public static void CreateWrongPromoCodeMessage(string text)
        {
            // Leaves _afterPromoCode as set by the last CreateAskPromoCodeMessage call; if there
            // was no such call, cancel invokes a null delegate and throws NullReferenceException.
            ShowPromoCode(MessageLogicType.WrongPromoCode, text);
        }

        public static void CreateAskRestorePointsAtFirstInstallMessage()
        {
            // OK opens the restore account screen, and Not now resumes loading through
            // Engine.ContinueLoadingCompletedMethod.
            ShowPlain(MessageLogicType.AskRestorePointsAtFirstInstall, I18N.ASK_RESTORE_POINTS_AT_FIRST_INSTALL, I18N.OK,
                LpBackend.Instance.ShowRestoreAccountScreen, I18N.NOT_NOW, Engine.ContinueLoadingCompletedMethod);
        }

        public static void CreateAskToRateApplicationOnMarketMessage()
        {
            // Rate clears AskToLeaveMarketFeedback and saves the model before opening the market
            // page; Not now has no action and leaves the flag unchanged.
            ShowPlain(MessageLogicType.AskToRateApplicationOnMarket, I18N.ASK_TO_RATE_APPLICATION_ON_MARKET, I18N.RATE, () =>
            {
                Engine.Instance.Model.AskToLeaveMarketFeedback = false;
                Engine.ScheduleSaveModelImmediately();
                LpBackend.Instance.Frontend.OpenRateAppOnMarket(Engine.Instance.Model.PartnerInfo.UrlToMarket);
            }, I18N.NOT_NOW);
        }

        public static void CreateSelectLanguageMessage(string text, List<Language> languages, string positiveButtonText,
            string negativeButtonText, Action onCancel)
        {
            // Names are projected in list order, so the index from ShowSelection maps straight
            // back: picking the second name selects languages[1].Id.
            ShowSelection(MessageLogicType.SelectLanguage, text, languages.Select(language => language.Name).ToList(),
                positiveButtonText, negativeButtonText, onCancel,
                index => LpBackend.Instance.OnSelectedOnSelectLanguageMessage(languages[index].Id));
        }

        public static void CreateOldSelectCityMessage(string text, List<City> cities, string positiveButtonText,
            string negativeButtonText, Action onCancel)
        {
            ShowSelection(MessageLogicType.OldSelectCity, text, cities.Select(city => city.Name).ToList(),
                positiveButtonText, negativeButtonText, onCancel,
                index => LpBackend.Instance.OnSelectedOnSelectCityMessage(cities[index].Id));
        }

        public static void CreateSelectCityMessage(string text, List<District> districts, string negativeButtonText, Action onCancel,
            bool detectLocation)
        {
            // The chosen name is matched back with First, so duplicate district names resolve to
            // the first one and a name matching none throws InvalidOperationException.
            var message = new ApplicationMessage(MessageLogicType.SelectCity, MessageVisualType.SmartSelectDistrictMessage, text, I18N.CONTINUE,
                m => LpBackend.Instance.OnSelectedOnSelectCityMessage(
                    districts.First(district => district.Name == ((ISmartSelectCityMessage) m.FrontendMessage).GetSelectedAnswer()).Id),
                negativeButtonText, onCancel) { Districts = districts };
            Show(message);
            // FrontendMessage is set only by Show, so detection starts after the dialog is queued.
            // It runs only when the caller asks and the view reports it can.
            var smartSelectCityMessage = (ISmartSelectCityMessage) message.FrontendMessage;
            if (detectLocation && smartSelectCityMessage.CanAutoDetectLocation())
            {
                smartSelectCityMessage.DetectLocation();
            }
        }

        public static void CreateLeaveFeedbackAfterBonusCardValidationMessage(string text)
        {
            Engine.Instance.MessageCenter.AddMessage(ServerMessage.CreateFeedbackForm(FeedbackType.None, text, InfinityExpirationTime, 0));
        }

        public static void CreateRedeemPresentMessage(Present present)
        {
            // The three redeem dialogs differ only in logic type and backend handler. Each passes
            // present.Id to its handler when Redeem is pressed, and Cancel has no action.
            ShowPlain(MessageLogicType.RedeemPresent, I18N.GET_PRESENT(present.GetPrice()), I18N.REDEEM,
                () => LpBackend.Instance.OnClickedProceedButtonOnRedeemMessageBoxOnPresentScreen(present.Id), I18N.CANCEL);
        }

        public static void CreateRedeemRemotePresentMessage(Present present)
        {
            ShowPlain(MessageLogicType.RedeemRemotePresent, I18N.GET_PRESENT(present.GetPrice()), I18N.REDEEM,
                () => LpBackend.Instance.OnClickedProceedButtonOnRedeemRemoteMessageBoxOnPresentScreen(present.Id), I18N.CANCEL);
        }

        public static void CreateRedeemTeaspoonMessage(Present present)
        {
            ShowPlain(MessageLogicType.TeaspoonRedeemPresent, I18N.GET_PRESENT(present.GetPrice()), I18N.REDEEM,
                () => LpBackend.Instance.OnClickedProceedButtonOnTeaspoonRedeemMessageBoxOnPresentScreen(present.Id), I18N.CANCEL);
        }

        public static void CreateRedeemAnotherOnePresentTeaspoonMessage(Present present)
        {
            ShowPlain(MessageLogicType.TeaspoonRedeemPresentOneMore, I18N.TEASPOON_REDEEM_ANOTHER_PRESENT, I18N.OK,
                () => LpBackend.Instance.OnClickedOkButtonOnTeaspoonRedeemAnotherPresent(present.Id), I18N.CANCEL);
        }

        public static void CreateRedeemPresentSuccessMessage()
        {
            CreateOkMessage(MessageLogicType.RedeemPresentSuccess, I18N.REDEEM_PRESENT_SUCCESS, () => LpBackend.Instance.Frontend.ShowMainScreen());
        }

        public static void CreateLeavePresentValidationMessage(int presentId)
        {
            ShowPlain(MessageLogicType.LeavePresentValidationScreen, I18N.LEAVE_PRESENT_VALIDATION_SCREEN, I18N.OK,
                () => LpBackend.Instance.OnExitFromPresentValidationScreen(presentId, false), I18N.CANCEL);
        }

        public static void CreateTeaspoonLeaveValidationMessage(Action onLeave)
        {
            // Reuses the LeavePresentValidationScreen logic type of the regular present dialog, so
            // anything keyed on logic type treats both alike despite the different text and
            // action.
            ShowPlain(MessageLogicType.LeavePresentValidationScreen, I18N.TEASPOON_LEAVE_VALIDATION, I18N.OK, onLeave, I18N.CANCEL);
        }

        public static void CreateTeaspoonApplyYourPresentsMessage()
        {
            ShowPlain(MessageLogicType.TeaspoonYourPresents, I18N.TEASPOON_APPLY_YOUR_PRESENTS, I18N.OK,
                () => LpBackend.Instance.BonusCard.TeaspoonValidate(), I18N.CANCEL);
        }

        public static void CreateProceedPayWithPointsMessage(string text, Action onProceed)
        {
            ShowPlain(MessageLogicType.ProceedPayWithPoints, text, I18N.OK, onProceed, I18N.CANCEL);
        }

        public static void CreateConfirmDeliveryOrderMessage(string text, Action onConfirm)
        {
            ShowPlain(MessageLogicType.ConfirmDeliveryOrder, text, I18N.OK, onConfirm, I18N.CANCEL);
        }

        public static void CreateDeleteBankCardMessage(BankCard card)
        {
            ShowPlain(MessageLogicType.DeleteBankCard, I18N.DELETE_BANK_CARD, I18N.OK,
                () => LpBackend.Instance.OnClickedConfirmDeleteBankCard(card), I18N.CANCEL);
        }

        public static void CreateNeed3DSMessage(BankCard card)
        {
            // The CVV text goes to OnEnterBadBankCardCVV as typed, without trimming; Cancel has no
            // action.
            Show(new ApplicationMessage(MessageLogicType.Need3DS, MessageVisualType.MessageWithTextField, I18N.CREDIT_CARD_CVV, I18N.PAY,
                message => LpBackend.Instance.OnEnterBadBankCardCVV(((IMessageWithTextField) message.FrontendMessage).GetTextFieldAnswer(), card),
                I18N.CANCEL));
        }

        public static void CreateOneCardPaymentMessage(BankCard card)
        {
            // Pay uses this card, and the negative button switches to choosing another card.
            ShowPlain(MessageLogicType.OneCardForPayment, I18N.YOUR_BANK_CARD + " " + card.CardMask, I18N.PAY,
                () => LpBackend.Instance.OnSelectBankCardForPayment(card), I18N.USE_OTHER_CREDIT_CARD,
                () => LpBackend.Instance.OnClickedUseOtherBankCardForPayment());
        }

        public static void CreateCVVHintMessage()
        {
            CreateOkMessage(MessageLogicType.CVVHint, I18N.CVV_HINT);
        }

        public static void CreateCallToTechsupportMessage(string text)
        {
            ShowPlain(MessageLogicType.CallToTechsupport, text, I18N.CALL_TO_TECHSUPPORT, () => LpBackend.Instance.MakeCallToTechsupport(), I18N.CANCEL);
        }

        public static void CreatePhoneConfirmationTechsupportMessage()
        {
            ShowPlain(MessageLogicType.PhoneConfirmationTechsupport, I18N.PHONE_CONFIRMATION_TECHSUPPORT, I18N.CALL_TO_TECHSUPPORT,
                () => LpBackend.Instance.MakeCallToTechsupport(), I18N.CANCEL);
        }

        public static void CreatePhoneConfirmationPhoneExistsMessage()
        {
            CreateOkMessage(MessageLogicType.PhoneConfirmationPhoneExists, I18N.PHONE_CONFIRMATION_PHONE_EXISTS);
        }

        public static void WrongPhoneConfirmationSmsCode()
        {
            CreateOkMessage(MessageLogicType.WrongPhoneConfirmationSmsCode, I18N.WRONG_CODE);
        }

        public static void CreateExternalRegistrationPhoneNotFoundMessage(string phone)
        {
            ShowPlain(MessageLogicType.ExternalRegistrationPhoneNotFound, LpBackend.Instance.ExternalRegistrationSettings.ExternalAccountNotFoundMessage,
                I18N.CONTINUE, () => LpBackend.Instance.Frontend.ShowExternalRegistrationFormScreen(phone),
                I18N.CALL_TO_TECHSUPPORT, () => LpBackend.Instance.MakeCallToTechsupport());
        }

        public static void CreateFirstLaunchFailedUpMessage()
        {
            // Only a positive button is given, and the engine is stopped before the retry handler
            // runs.
            ShowPlain(MessageLogicType.FirstLaunchFailedUp, I18N.FIRST_LAUNCH_FAILED_UP, I18N.TRY_AGAIN, () =>
            {
                Engine.Instance.Stop();
                LpBackend.Instance.OnClickedTryAgainButtonOnFailedUpScreen();
            });
        }

        public static void CreatePleaseRestartAppMessage()
        {
            CreateOkMessage(MessageLogicType.PleaseRestartApplication, I18N.PLEASE_RESTART_APPLICATION,
                () => LpBackend.Instance.Frontend.ExitApplication());
        }

        public static void CreateForceUpdateMessage(UpdateInfo updateInfo)
        {
            ShowPlain(MessageLogicType.ForceUpdate, I18N.FORCE_UPDATE, I18N.GO, () =>
            {
                LpBackend.Instance.Frontend.OpenUrl(updateInfo.UpdateUrl, true);
                LpBackend.Instance.Frontend.ExitApplication();
            });
        }

        public static void CreatePoliteUpdateMessage(UpdateInfo updateInfo)
        {
            // Unlike the forced update, Not now is offered; it has no action, and nothing here
            // exits the application.
            ShowPlain(MessageLogicType.PoliteUpdate, I18N.POLITE_UPDATE, I18N.GO,
                () => LpBackend.Instance.Frontend.OpenUrl(updateInfo.UpdateUrl, true), I18N.NOT_NOW);
        }
    }
}
