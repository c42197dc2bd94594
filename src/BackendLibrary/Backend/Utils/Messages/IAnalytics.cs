/*
 * Declares the analytics events the backend reports: application lifecycle, sidebar, card,
 * message, button, hint and custom events, plus SET_VALUE for a numeric value. Message, button and
 * custom events take AnalyticsOption pairs as params, so callers may pass none. GoogleAnalytics
 * implements it and turns each call into a tracker hit.
 */
using BackendLibrary.Backend.Blackbox;
using BackendLibrary.Backend.ModelFolder;

namespace BackendLibrary.Backend.Utils.Messages
{
    /// <summary>
    /// События приложения, которые отслеживает аналитика.
    /// </summary>
    public interface IAnalytics
    {
        void APPLICATION_OPENED();
        void APPLICATION_CLOSED();
        void APPLICATION_PAUSED();
        void APPLICATION_RESUMED();
        void SIDEBAR_ITEM_SELECTED(string i18NIdentifier);
        void CARD_OPENED(AbstractCard card);
        void CARD_OFFER_DETAILS_OPENED(AbstractCard card);
        void CARD_OFFER_DETAILS_CLOSED(AbstractCard card);
        void OFFER_SHARE_BUTTON_PRESSED(AbstractCard card);
        void CARD_VALIDATED(AbstractCard card);
        void MESSAGE_OPENED(MessageLogicType type, params AnalyticsOption[] options);
        void MESSAGE_CLOSED(MessageLogicType type, params AnalyticsOption[] options);
        void MESSAGE_BUTTON_CLICKED(MessageLogicType type, string i18NIdentifier, params AnalyticsOption[] options);
        void BUTTON_PRESSED(ApplicationScreenType screen, string i18NIdentifier, params AnalyticsOption[] options);
        void HINT_OPENED(HintType hint);
        void HINT_CLOSED(HintType hint);
        void CUSTOM_EVENT(string eventKey, params AnalyticsOption[] options);
        /// <summary>
        /// GoogleAnalytics uses the numeric value of type as a custom dimension index.
        /// </summary>
        void SET_VALUE(AnalyticsOption.AnalyticsValues type, int value);
    }
}
