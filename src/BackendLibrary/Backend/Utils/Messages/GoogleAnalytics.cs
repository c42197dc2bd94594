/*
 * Turns analytics events into Google Analytics hits. Each event method calls Send with a category
 * and an optional label, and the compiler supplies the method's own name as the action. Labels for
 * messages, buttons and custom events come from Label, which joins a subject with options. Every
 * hit goes to the frontend's tracker, fetched anew on each call; when the frontend gives none,
 * nothing is sent.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using BackendLibrary.Backend.Blackbox;
using BackendLibrary.Backend.ModelFolder;

namespace BackendLibrary.Backend.Utils.Messages
{
    /// <summary>
    /// Google Analytics: событие - категория, действие (имя метода) и метка из аргументов - передается трекеру фронтенда.
    /// Если фронтенд трекера не дает, событие не отправляется.
    /// </summary>
    public class GoogleAnalytics : IAnalytics
    {
        /// <summary>
        /// Read from the frontend on every access, so nothing is cached here and a null result
        /// skips the hit.
        /// </summary>
        private static ILpGoogleAnalyticsTracker Tracker
        {
            get { return LpBackend.Instance.Frontend.GetLpGoogleAnalyticsTracker(); }
        }

        /// <summary>
        /// CallerMemberName fills action with the calling method's name, so callers pass only
        /// category and label. Example: CARD_OPENED for a card with Id 7 sends category CARD,
        /// action CARD_OPENED, label 7, and value 0. The value is 0 for every hit sent here.
        /// </summary>
        private static void Send(string category, string label = null, [CallerMemberName] string action = null)
        {
            Tracker?.SendEvent(category, action, label, 0);
        }

        private static string Label(object subject, AnalyticsOption[] options)
        {
            // The subject comes first, then each option as Key=Value, all joined by "; ". Example:
            // subject X with options a=1 and b=2 gives "X; a=1; b=2", and no options gives just
            // "X".
            return string.Join("; ", options.Select(option => option.Key + "=" + option.Value).Prepend(subject.ToString()));
        }

        public void APPLICATION_OPENED() => Send("APPLICATION");
        public void APPLICATION_CLOSED() => Send("APPLICATION");
        public void APPLICATION_PAUSED() => Send("APPLICATION");
        public void APPLICATION_RESUMED() => Send("APPLICATION");
        public void SIDEBAR_ITEM_SELECTED(string i18NIdentifier) => Send("SIDEBAR", i18NIdentifier);
        public void CARD_OPENED(AbstractCard card) => Send("CARD", card.Id.ToString());
        public void CARD_OFFER_DETAILS_OPENED(AbstractCard card) => Send("CARD", card.Id.ToString());
        public void CARD_OFFER_DETAILS_CLOSED(AbstractCard card) => Send("CARD", card.Id.ToString());
        public void OFFER_SHARE_BUTTON_PRESSED(AbstractCard card) => Send("CARD", card.Id.ToString());
        public void CARD_VALIDATED(AbstractCard card) => Send("CARD", card.Id.ToString());
        public void MESSAGE_OPENED(MessageLogicType type, params AnalyticsOption[] options) => Send("MESSAGE", Label(type, options));
        public void MESSAGE_CLOSED(MessageLogicType type, params AnalyticsOption[] options) => Send("MESSAGE", Label(type, options));

        /// <summary>
        /// The label subject is the logic type's name, a colon and the button identifier, such as
        /// "T: OK", followed by any options.
        /// </summary>
        public void MESSAGE_BUTTON_CLICKED(MessageLogicType type, string i18NIdentifier, params AnalyticsOption[] options)
            => Send("MESSAGE", Label(type + ": " + i18NIdentifier, options));

        public void BUTTON_PRESSED(ApplicationScreenType screen, string i18NIdentifier, params AnalyticsOption[] options)
            => Send("BUTTON", Label(screen + ": " + i18NIdentifier, options));

        public void HINT_OPENED(HintType hint) => Send("HINT", hint.ToString());
        public void HINT_CLOSED(HintType hint) => Send("HINT", hint.ToString());
        public void CUSTOM_EVENT(string eventKey, params AnalyticsOption[] options) => Send("CUSTOM", Label(eventKey, options));
        /// <summary>
        /// The dimension index is the enum's numeric value, and the value is sent as text through
        /// SetCustomDimension rather than as an event.
        /// </summary>
        public void SET_VALUE(AnalyticsOption.AnalyticsValues type, int value) => Tracker?.SetCustomDimension((int)type, value.ToString());
        public void OnScreenNavigatedForGoogleAnalytics(string screenName) => Tracker?.SendScreenView(screenName);
        public void GIFT_CERTIFICATES_IMAGE_SELECT(string imageId) => Send("GIFT_CERTIFICATES", imageId);
        public void GIFT_CERTIFICATES_ITEM_SELECT(string itemId) => Send("GIFT_CERTIFICATES", itemId);
        public void GIFT_CERTIFICATES_GO_TO_PAYMENT_CLICKED() => Send("GIFT_CERTIFICATES");
        public void PAYMENT_PROCESSING_KNOWN_CARD_SELECTED() => Send("PAYMENT_PROCESSING");
        public void PAYMENT_PROCESSING_KNOWN_CARD_DELETED() => Send("PAYMENT_PROCESSING");
        public void PAYMENT_PROCESSING_PAY_WITH_NEW_CARD() => Send("PAYMENT_PROCESSING");
        public void PAYMENT_PROCESSING_SUCCESSFUL_PAYMENT() => Send("PAYMENT_PROCESSING");
        public void PAYMENT_PROCESSING_ON_ERROR(string error) => Send("PAYMENT_PROCESSING", error);
        public void PUSH_NOTIFICATION_CAME(string message) => Send("PUSH_NOTIFICATION", message);
        public void OPEN_CARD_FROM_PUSH_NOTIFICATION(int cardId) => Send("PUSH_NOTIFICATION", cardId.ToString());
        public void SHOW_DIGITAL_VALIDATION_CODE_BUTTON_PRESSED() => Send("VALIDATION");
        public void SHOW_QR_VALIDATION_CODE_BUTTON_PRESSED() => Send("VALIDATION");
    }
}
