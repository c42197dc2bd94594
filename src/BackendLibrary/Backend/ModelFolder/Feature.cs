/*
 * String keys naming optional features, kept as constants so every caller compares against one
 * spelling. The class holds no state and no logic; the string values, not the constant names, are
 * what a lookup must match.
 */
namespace BackendLibrary.Backend.ModelFolder
{
    public class Feature
    {
        public const string ASK_ABOUT_PLACE_AFTER_BC = "ask-about-place-after-bc";
        public const string UNSUBSCRIBE_FOR_PUSH_BUTTON = "unsubscribe-for-push-button";
        public const string REMOTE_VALIDATION = "remote-validation";
        public const string LEAVE_COMMENT_ON_MARKET = "leave-comment-in-market";
        public const string SHOW_RESTAURANT_BUSINESS_HINTS = "show-restaurant-business-hints";
        public const string ENTER_PERSONAL_INFO_AT_FIRST_LAUNCH = "enter-personal-info-at-first-launch";
        public const string ENTER_PERSONAL_INFO_AT_SECOND_LAUNCH = "enter-personal-info-at-second-launch";
        public const string ENTER_PERSONAL_INFO_AFTER_VALIDATION = "enter-personal-info-after-validation";
        public const string NO_SUM_ENTER_ON_BC = "no-sum-enter-on-bc";
        /// <summary>
        /// This key uses underscores, unlike the hyphenated others, so it must be compared with
        /// this exact value.
        /// </summary>
        public const string HIDE_POINTS_EVERYWHERE = "hide_points_everywhere";
        public const string VALIDATE_PRESENT_WITHOUT_REMOVING_POINTS = "validate-present-without-removing-points";
        public const string MENU = "menu";
        public const string DELIVERY = "delivery";
        public const string SHOW_PIS_ON_INFO_SCREEN = "show-pis-on-info-screen";
        public const string WELCOME_SCREEN_SLIDESHOW = "welcome-screen-slideshow";
        public const string TEASPOON_INTEGRATION = "teaspoon-integration";
        public const string RESTORE_POINTS_SCREEN = "restore-points-screen";
        public const string ASK_RESTORE_POINTS_AT_FIRST_INSTALL = "ask-restore-points-at-first-install";
        public const string BLACKBOX_ENABLED = "blackbox-enabled";
        public const string ONLINE_TECHSUPPORT = "online-techsupport";
        public const string SHARE_OFFERS = "share-offers";
        public const string DISABLE_OFFERS_SMART_SORT = "disable-offers-smart-sort";
        public const string GIFT_CERTIFICATES = "gift-certificates";
        public const string SHOW_SECTION_NAMES_ON_NAVIGATION_BAR = "show-section-names-on-navigation-bar";
    }
}
