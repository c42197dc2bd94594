/*
 * A key and value pair passed as the params options of analytics calls; the static strings are the
 * keys callers share.
 */
using System;

namespace BackendLibrary.Backend.Blackbox
{
    public class AnalyticsOption
    {
        /// <summary>
        /// Keys for SET_VALUE. The numbers are set explicitly, so reordering the members does not
        /// change their values.
        /// </summary>
        public enum AnalyticsValues
        {
            PublicClientId = 1,
            PartnerId = 2
        }

        public static readonly string Action = "ACTION";
        public static readonly string ScreenType = "SCREEN_TYPE";
        public static readonly string MessageType = "MESSAGE_TYPE";
        public static readonly string HintType = "HINT_TYPE";
        public static readonly string I18NIdentifier = "I18N_IDENTIFIER";
        public static readonly string Text = "TEXT";
        public static readonly string ButtonText = "BUTTON_TEXT";
        public static readonly string CardId = "CARD_ID";

        public String Key ;
        /// <summary>
        /// Value is untyped, so any object can be attached to an option.
        /// </summary>
        public Object Value;

        public AnalyticsOption(string key, object value)
        {
            Key = key;
            Value = value;
        }
    }
}
