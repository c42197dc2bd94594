/*
 * Serves every user-visible string from one static dictionary. Each property looks up its own name
 * through Get, and a missing text falls back to the key itself. The format methods fill their
 * arguments into the looked-up text. Until SetTextSource runs, the dictionary holds only seven
 * built-in entries for messages an early launch may show. SetTextSource then swaps in the server's
 * dictionary whole, so the built-ins stop applying unless the server sends them too. Nothing is
 * cached, so every read after the swap sees the new texts. GetKeyByValue maps a shown text back to
 * its key by scanning the values.
 */
using System.Collections.Generic;
using System.Linq;
using BackendLibrary.TextsFolder;

namespace BackendLibrary.Utils.i18n
{
    /// <summary>
    /// Тексты, которые видит пользователь, из текстов, присланных сервером (GetI18NTask, LoadI18NTask); до них - свои тексты
    /// для сообщений, которые первый запуск может показать раньше. Текст, которого сервер не прислал, читается как его ключ.
    /// </summary>
    public static class I18N
    {
        /// <summary>
        /// SetTextSource replaces this dictionary rather than merging into it. The keys are built
        /// with nameof, so each matches its property's name exactly; renaming a property changes
        /// the key it asks for.
        /// </summary>
        private static Dictionary<string, string> _texts = new Dictionary<string, string>
        {
            { nameof(INET_REQUIRED_TO_CONTINUE), "An internet connection is required to continue" },
            { nameof(CHECK_CONNECTION_SETTINGS), "Check your connection settings" },
            { nameof(CAFE_INTERNET_DETECTED), "Log in to the Wi-Fi network first" },
            { nameof(SERVICE_UNAVAILABLE), "The service is temporarily unavailable" },
            { nameof(FIRST_LAUNCH_FAILED_UP), "Something went wrong. Please try again." },
            { nameof(OK), "OK" },
            { nameof(TRY_AGAIN), "Try again" }
        };

        /// <summary>
        /// Makes the server's dictionary the only source. After this call, a key the server left
        /// out reads as the key itself, even one that had a built-in text before.
        /// </summary>
        public static void SetTextSource(ServerTexts serverTexts)
        {
            // Dictionary is a reference type, so the server's object is shared, not copied. Later
            // changes made through serverTexts.Texts show up in lookups too.
            _texts = serverTexts.Texts;
        }

        /// <summary>
        /// Ключ текста, который показан пользователю (для аналитики); для текста не из I18N - сам текст.
        /// </summary>
        public static string GetKeyByValue(string value)
        {
            // Scans values in the dictionary's enumeration order and takes the first match, so
            // when two keys share a text the first one enumerated wins. With no match,
            // FirstOrDefault yields a default pair whose Key is null, and ?? returns the value
            // itself. With the built-ins, for example, "OK" gives the key OK, and "Hello" gives
            // "Hello".
            return _texts.FirstOrDefault(text => text.Value == value).Key ?? value;
        }

        /// <summary>
        /// The single lookup path for every property and format method. A missing key returns the
        /// key unchanged, so a missing text shows as its constant name, such as TRY_AGAIN, instead
        /// of failing.
        /// </summary>
        private static string Get(string key)
        {
            string text;
            return _texts.TryGetValue(key, out text) ? text : key;
        }

        /// <summary>
        /// Each property reads the dictionary on every access. A string fetched before
        /// SetTextSource keeps the built-in or key text, while a fresh read returns the server
        /// text. Only seven of these names have built-in texts; the rest read as their own names
        /// until server texts arrive.
        /// </summary>
        public static string ASK_RESTORE_POINTS_AT_FIRST_INSTALL => Get(nameof(ASK_RESTORE_POINTS_AT_FIRST_INSTALL));
        public static string ASK_TO_RATE_APPLICATION_ON_MARKET => Get(nameof(ASK_TO_RATE_APPLICATION_ON_MARKET));
        public static string BACK => Get(nameof(BACK));
        public static string BC_VALIDATION_HINT => Get(nameof(BC_VALIDATION_HINT));
        public static string BONUSCARD_SELECT_PRICE => Get(nameof(BONUSCARD_SELECT_PRICE));
        public static string CAFE_INTERNET_DETECTED => Get(nameof(CAFE_INTERNET_DETECTED));
        public static string CALL => Get(nameof(CALL));
        public static string CALL_TO_TECHSUPPORT => Get(nameof(CALL_TO_TECHSUPPORT));
        public static string CANCEL => Get(nameof(CANCEL));
        public static string CANNOT_AUTODETECT_CITY_SELECT_FROM_LIST => Get(nameof(CANNOT_AUTODETECT_CITY_SELECT_FROM_LIST));
        public static string CANT_FIND_EMAIL_IN_DATABASE => Get(nameof(CANT_FIND_EMAIL_IN_DATABASE));
        public static string CANT_FIND_PHONE_IN_DATABASE => Get(nameof(CANT_FIND_PHONE_IN_DATABASE));
        public static string CHECKOUT => Get(nameof(CHECKOUT));
        public static string CHECKOUT_PERFORMING => Get(nameof(CHECKOUT_PERFORMING));
        public static string CHECK_CONNECTION_SETTINGS => Get(nameof(CHECK_CONNECTION_SETTINGS));
        public static string CHOOSE_CREDIT_CARD_FOR_PAYMENT => Get(nameof(CHOOSE_CREDIT_CARD_FOR_PAYMENT));
        public static string CLOSE => Get(nameof(CLOSE));
        public static string CONFIRM_DELIVERY_ORDER => Get(nameof(CONFIRM_DELIVERY_ORDER));
        public static string CONFIRM_PICKUP_ORDER => Get(nameof(CONFIRM_PICKUP_ORDER));
        public static string CONTINUE => Get(nameof(CONTINUE));
        public static string CREDIT_CARD_CVV => Get(nameof(CREDIT_CARD_CVV));
        public static string CREDIT_CARD_DATE => Get(nameof(CREDIT_CARD_DATE));
        public static string CREDIT_CARD_INCORRECT_DATE => Get(nameof(CREDIT_CARD_INCORRECT_DATE));
        public static string CREDIT_CARD_NUMBER => Get(nameof(CREDIT_CARD_NUMBER));
        public static string CREDIT_CARD_PCI_DSS_CERTIFIED => Get(nameof(CREDIT_CARD_PCI_DSS_CERTIFIED));
        public static string CVV_HINT => Get(nameof(CVV_HINT));
        /// <summary>
        /// The number comes from the texts too, so before server texts arrive this returns the key
        /// name rather than a number.
        /// </summary>
        public static string DEFAULT_TECH_SUPPORT_PHONE_TO_CALL => Get(nameof(DEFAULT_TECH_SUPPORT_PHONE_TO_CALL));
        public static string DEFAULT_TECH_SUPPORT_PHONE_TO_SHOW => Get(nameof(DEFAULT_TECH_SUPPORT_PHONE_TO_SHOW));
        public static string DELETE_BANK_CARD => Get(nameof(DELETE_BANK_CARD));
        public static string DELIVERY_UNVAILABLE_MINIMAL_ORDER => Get(nameof(DELIVERY_UNVAILABLE_MINIMAL_ORDER));
        public static string DONE => Get(nameof(DONE));
        public static string FAILED_UP_ALL_TEN_VALIDATION_CODES => Get(nameof(FAILED_UP_ALL_TEN_VALIDATION_CODES));
        public static string FEEDBACK_AFTER_BC_THANK_YOU => Get(nameof(FEEDBACK_AFTER_BC_THANK_YOU));
        /// <summary>
        /// One of the built-in texts, so it reads as a sentence even before any server texts are
        /// set.
        /// </summary>
        public static string FIRST_LAUNCH_FAILED_UP => Get(nameof(FIRST_LAUNCH_FAILED_UP));
        public static string FORCE_UPDATE => Get(nameof(FORCE_UPDATE));
        public static string GO => Get(nameof(GO));
        public static string INET_REQUIRED_TO_CONTINUE => Get(nameof(INET_REQUIRED_TO_CONTINUE));
        public static string INFO_SCREEN_VERSION => Get(nameof(INFO_SCREEN_VERSION));
        public static string INFO_SCREEN_YOUR_ID => Get(nameof(INFO_SCREEN_YOUR_ID));
        public static string LEAVE_PRESENT_VALIDATION_SCREEN => Get(nameof(LEAVE_PRESENT_VALIDATION_SCREEN));
        public static string MENU_ITEM_ADD_TO_CART => Get(nameof(MENU_ITEM_ADD_TO_CART));
        public static string MORE_INFO => Get(nameof(MORE_INFO));
        public static string MOVE_POINTS_BY_EMAIL => Get(nameof(MOVE_POINTS_BY_EMAIL));
        public static string MOVE_POINTS_BY_TECHSUPPORT => Get(nameof(MOVE_POINTS_BY_TECHSUPPORT));
        public static string NAVIGATION_TECHSUPPORT => Get(nameof(NAVIGATION_TECHSUPPORT));
        public static string NEXT => Get(nameof(NEXT));
        public static string NOT_ENOUTH_POINTS_TO_PAY => Get(nameof(NOT_ENOUTH_POINTS_TO_PAY));
        public static string NOT_NOW => Get(nameof(NOT_NOW));
        public static string NO_ANY_POINTS_TO_PAY => Get(nameof(NO_ANY_POINTS_TO_PAY));
        public static string OK => Get(nameof(OK));
        public static string PAY => Get(nameof(PAY));
        public static string PAYMENT => Get(nameof(PAYMENT));
        public static string PAYMENT_ERROR_SERVER_ERROR => Get(nameof(PAYMENT_ERROR_SERVER_ERROR));
        public static string PAYMENT_PROCESS_FAILED_BANK_ERROR => Get(nameof(PAYMENT_PROCESS_FAILED_BANK_ERROR));
        public static string PAYMENT_PROCESS_FAILED_SERVER_ERROR => Get(nameof(PAYMENT_PROCESS_FAILED_SERVER_ERROR));
        public static string PERSONAL_INFO_SCREEN_ENTER_CORRECT_INFO => Get(nameof(PERSONAL_INFO_SCREEN_ENTER_CORRECT_INFO));
        public static string PHONE_CONFIRMATION_PHONE_EXISTS => Get(nameof(PHONE_CONFIRMATION_PHONE_EXISTS));
        public static string PHONE_CONFIRMATION_REASON => Get(nameof(PHONE_CONFIRMATION_REASON));
        public static string PHONE_CONFIRMATION_TECHSUPPORT => Get(nameof(PHONE_CONFIRMATION_TECHSUPPORT));
        public static string PLEASE_RESTART_APPLICATION => Get(nameof(PLEASE_RESTART_APPLICATION));
        public static string PLEASE_WAIT => Get(nameof(PLEASE_WAIT));
        public static string POLITE_UPDATE => Get(nameof(POLITE_UPDATE));
        public static string PRESENT_TO_FRIEND => Get(nameof(PRESENT_TO_FRIEND));
        public static string PRESENT_VALIDATION_HINT => Get(nameof(PRESENT_VALIDATION_HINT));
        public static string RATE => Get(nameof(RATE));
        public static string REDEEM => Get(nameof(REDEEM));
        public static string REDEEM_PRESENT_SUCCESS => Get(nameof(REDEEM_PRESENT_SUCCESS));
        public static string REMEMBER_THIS_CARD => Get(nameof(REMEMBER_THIS_CARD));
        public static string SELECT_BANK_CARD => Get(nameof(SELECT_BANK_CARD));
        public static string SERVICE_UNAVAILABLE => Get(nameof(SERVICE_UNAVAILABLE));
        public static string SORRY_FUNCTION_UNVAILABLE => Get(nameof(SORRY_FUNCTION_UNVAILABLE));
        public static string TEASPOON_APPLY_YOUR_PRESENTS => Get(nameof(TEASPOON_APPLY_YOUR_PRESENTS));
        public static string TEASPOON_LEAVE_VALIDATION => Get(nameof(TEASPOON_LEAVE_VALIDATION));
        public static string TEASPOON_REDEEM_ANOTHER_PRESENT => Get(nameof(TEASPOON_REDEEM_ANOTHER_PRESENT));
        public static string TECHSUPPORT_LAST_TIMESTAMP => Get(nameof(TECHSUPPORT_LAST_TIMESTAMP));
        public static string THANKS_PHONE_CONFIRMED => Get(nameof(THANKS_PHONE_CONFIRMED));
        public static string TRY_AGAIN => Get(nameof(TRY_AGAIN));
        public static string USE_OTHER_CREDIT_CARD => Get(nameof(USE_OTHER_CREDIT_CARD));
        public static string WARNING_DELIVERY_UNVAILABLE_NO_INTERNET => Get(nameof(WARNING_DELIVERY_UNVAILABLE_NO_INTERNET));
        public static string WHAT_IS_IT => Get(nameof(WHAT_IS_IT));
        public static string WRONG_CODE => Get(nameof(WRONG_CODE));
        public static string WRONG_PRICE_NO_DESCRIPTION => Get(nameof(WRONG_PRICE_NO_DESCRIPTION));
        public static string YOUR_BANK_CARD => Get(nameof(YOUR_BANK_CARD));
        public static string YOU_CAN_LEAVE_COMMENT_HERE => Get(nameof(YOU_CAN_LEAVE_COMMENT_HERE));

        /// <summary>
        /// Each format method looks up the text first, then passes it to string.Format with the
        /// argument filling {0}. If the key has no text, the key itself becomes the format string;
        /// it has no placeholders, so it comes back unchanged.
        /// </summary>
        public static string ACTUAL_PERIOD_TO(string date) => string.Format(Get(nameof(ACTUAL_PERIOD_TO)), date);
        /// <summary>
        /// With a server text of "{0} points", GET_PRESENT(150) gives "150 points". A text using a
        /// placeholder beyond the arguments, such as {1}, makes string.Format throw a
        /// FormatException.
        /// </summary>
        public static string GET_PRESENT(int points) => string.Format(Get(nameof(GET_PRESENT)), points);
        public static string NOT_ENOUGH_POINTS(int price) => string.Format(Get(nameof(NOT_ENOUGH_POINTS)), price);
        public static string VALIDATION_SCREEN_AMOUNT(string amount) => string.Format(Get(nameof(VALIDATION_SCREEN_AMOUNT)), amount);
        /// <summary>
        /// Takes two arguments: min fills {0} and max fills {1}, in that order.
        /// </summary>
        public static string WRONG_PRICE(string min, string max) => string.Format(Get(nameof(WRONG_PRICE)), min, max);
    }
}
