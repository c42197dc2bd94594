/*
 * Static helpers for the engine's lifecycle: saving logs and closing analytics when the engine
 * stops, removing expired offers and presents from the shown cards, and choosing the first screen
 * after loading. FilterExpiredCards holds Model.Lock and calls IsExpired for each shown card.
 * IsExpired compares the card's expiration with server-corrected time in milliseconds since 1970.
 */
using System.Linq;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.CacheFolder;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;

namespace BackendLibrary.Backend.EngineFolder
{
    public static class EngineUtils
    {
        /// <summary>
        /// При остановке движка: логи - в кэш (их отправит SendLogsTask при следующем запуске), сессия аналитики закрывается.
        /// </summary>
        public static void DumpLogsAndBlackBox()
        {
            // Logs are saved to the cache before they are deleted, and both calls get the same
            // snapshot, so only logs already handed to the cache are removed.
            var logs = LpLogger.GetLogs().ToArray();
            CrashlogsCache.SaveCrashLogs(logs);
            LpLogger.DeleteLogs(logs);
            Engine.Instance.Analytics.CurrentAnalyticsSession.EndSession();
        }

        /// <summary>
        /// Убирает с экрана предложения и подарки, срок которых истек.
        /// </summary>
        public static void FilterExpiredCards()
        {
            lock (Model.Lock)
            {
                var model = Engine.Instance.Model;
                // Server time is used rather than the device clock and is compared directly with
                // ExpirationTimestamp, so both are treated as milliseconds since 1970.
                long now = LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow);
                // Expired cards are collected into a list first, because removing cards from
                // ShownCards while the query still enumerates it would break the enumeration.
                var expiredCards = model.ShownCards.Where(card => IsExpired(card, now)).ToList();
                foreach (var card in expiredCards)
                {
                    LpLogger.LOG_I("Card " + card.Id + " expired");
                    model.RemoveCardFromShown(card.Id);
                }
                // Sections are re-sorted only when at least one card was removed.
                if (expiredCards.Count > 0)
                {
                    model.SortSections();
                }
            }
        }

        /// <summary>
        /// Первый экран после загрузки: подтверждение телефона, анкета при первом или втором запуске, иначе главный экран.
        /// </summary>
        public static void NavigateFromLoadingScreen()
        {
            var model = Engine.Instance.Model;
            var frontend = LpBackend.Instance.Frontend;
            // An unconfirmed phone takes priority over every other screen; a null
            // PhoneConfirmation skips this branch.
            if (model.PhoneConfirmation != null && !model.PhoneConfirmation.IsConfirmed)
            {
                frontend.ShowPhoneConfirmationEnterPhoneScreen(I18N.PHONE_CONFIRMATION_REASON);
            }
            else if (Engine.IsFirstLaunchInHistory() && model.IsFeatureActive(Feature.ENTER_PERSONAL_INFO_AT_FIRST_LAUNCH) &&
                     !model.AllPersonalInfoEntered())
            {
                frontend.ShowPersonalInfoScreen(false, WhenShow.FirstLaunch);
            }
            else if (ApplicationInfoCache.GetEngineSuccessfullyStartsCount() == 2 &&
                     model.IsFeatureActive(Feature.ENTER_PERSONAL_INFO_AT_SECOND_LAUNCH) && !model.AllPersonalInfoEntered())
            {
                // This branch runs only when the count of successful engine starts is exactly 2,
                // so a third or later start goes to the main screen.
                frontend.ShowPersonalInfoScreen(false, WhenShow.SecondLaunch);
            }
            else
            {
                frontend.ShowMainScreen();
            }
        }

        /// <summary>
        /// Only Offer and Present carry an expiration, other cards get 0, and 0 means never
        /// expired. With now = 1000, an expiration of 999 is expired but 1000 is not, because the
        /// test is strictly less than.
        /// </summary>
        private static bool IsExpired(Card card, long now)
        {
            long expirationTimestamp = card is Offer ? ((Offer) card).ExpirationTimestamp
                : card is Present ? ((Present) card).ExpirationTimestamp
                : 0;
            return expirationTimestamp != 0 && expirationTimestamp < now;
        }
    }
}
