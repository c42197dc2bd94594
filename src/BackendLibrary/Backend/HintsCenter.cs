/*
 * Decides when each in-app hint may appear on the main, present, sum input and loyalty card
 * screens, shows it through the frontend, and records that it was opened or closed. Each hint has
 * a Try method that checks an availability predicate, gets the hint's content, asks the frontend
 * to draw it, then calls OnStartShowingHint and sends an analytics event. The matching Close
 * method clears the screen's hints, calls OnEndShowingHint and sends the close event. The
 * predicates combine static in-memory flags with engine model fields, message center state,
 * timestamps and feature switches. Every predicate refuses while IsShowingHintNow is set, so only
 * one hint is on screen at a time and each shown hint must be closed through its Close method
 * before another can appear.
 */
using System.Linq;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend {
    /// <summary>
    /// All members are static, so every screen shares the same hint state for the whole process;
    /// Init is the only method here that resets it.
    /// </summary>
    public class HintsCenter {
        /// <summary>
        /// DEBUG MODE
        /// Режим, при котором показывается 1 хинт всплывайка
        /// на главном экране, когда нет никаких причин для показа всплывайки
        /// </summary>
        static bool OLOLO_HINTS_DEBUG_MODE_SHOW_ALWAYS = false;

        /// <summary>
        /// Set by OnStartShowingHint or OnEndShowingHint and read by the availability predicates to
        /// keep a hint to one showing per run; they are plain static fields, so Init clears them.
        /// </summary>
        static bool _wasBonusCardOnMainScreenShown;
        static bool _wasFirstPresentOnMainScreenShown;
        static bool _wasPointsHintOnPresentScreenShown;
        static bool _wasDigitalCodeHintShown;

        //когда активно показывается на экране какой-либо хинт
        public static bool IsShowingHintNow;

        /// <summary>
        /// Read-only view of IsShowingHintNow; both names return the same value.
        /// </summary>
        public static bool IsHintShowingNow {
            get { return IsShowingHintNow; }
        }

        public static bool NeedToShowExitValidationHint;

        /// <summary>
        /// Resets the in-memory flags and the busy state so the flag-limited hints can be offered
        /// again. Model fields such as the show timestamps and WasDigitalCodeHintShown are left
        /// alone, so the 30-minute cooldowns and the digital code rule are not reset here.
        /// </summary>
        public static void Init() {
            _wasBonusCardOnMainScreenShown = false;
            _wasFirstPresentOnMainScreenShown = false;
            _wasPointsHintOnPresentScreenShown = false;
            _wasDigitalCodeHintShown = false;
            IsShowingHintNow = false;
        }

        /// <summary>
        /// Marks a hint as on screen. The per-run flag is set already at start, so a hint that is
        /// never closed is still not offered again in this run. Types outside the switch only set
        /// the busy state.
        /// </summary>
        public static void OnStartShowingHint(HintType type) {
            IsShowingHintNow = true;
            switch (type) {
                case HintType.MainScreenBonusCard:
                    _wasBonusCardOnMainScreenShown = true;
                    break;
                case HintType.MainScreenFirstPresent:
                    _wasFirstPresentOnMainScreenShown = true;
                    break;
                case HintType.PresentScreenPoints:
                    _wasPointsHintOnPresentScreenShown = true;
                    break;
            }
            // A model save is requested after every start, whatever the hint type.
            Engine.ScheduleSaveModelImmediately();
        }

        /// <summary>
        /// Clears the busy state and sets the same per-run flags as OnStartShowingHint. The other
        /// hint types leave no flag here; their own predicates keep them from repeating.
        /// </summary>
        public static void OnEndShowingHint(HintType type) {
            IsShowingHintNow = false;
            switch (type) {
                case HintType.MainScreenBonusCard:
                    _wasBonusCardOnMainScreenShown = true;
                    break;
                case HintType.MainScreenFirstPresent:
                    _wasFirstPresentOnMainScreenShown = true;
                    break;
                case HintType.PresentScreenPoints:
                    _wasPointsHintOnPresentScreenShown = true;
                    break;
                case HintType.PresentScreenHowToGetPresent:
                    //нет сохранения, т.к. это более не актуально из-за бага, который мы заметили
                    //чтобы можно было показывать всплывайку при переходе на экран подарка каждый раз
                    //после событий: обновление модели и валидация бонусной карты
                    break;
                case HintType.SumScreenHowToUseBonusCard:
                    //нет сохранения, т.к. это более не актуально из-за бага, который мы заметили
                    //чтобы можно было показывать всплывайку при переходе на сумму каждый раз
                    //после событий: обновление модели и валидация бонусной карты
                    break;
                case HintType.MainScreenDoNotForgetBonusCard:
                    //нет сохранения, т.к. эта всплывайка работает в другом механизме
                    //она показывается, когда пользователь меняет фокус приложения в 3 часа
                    break;
            }
            Engine.ScheduleSaveModelImmediately();

            // IsShowingHintNow is already false by this point, so any hint check made by a
            // deferred command run from here sees no hint on screen.
            Engine.Instance.MessageCenter.OnFinishedShowingHint(); //запустить - выполнение команды в отложенных командах
        }

        #region MainScreenBonusCard hint

        /// <summary>
        /// Returns true only when the predicate allows the hint and its content exists. The show
        /// time is recorded and saved before the frontend call, so the 30-minute cooldown starts
        /// from this moment.
        /// </summary>
        public static bool TryToShowBonusCardHintOnMainScreen() {
            if (!IsBonusCardHintOnMainScreenAvaliable()) {
                return false;
            }

            var hint = Hint.GetHintByType(HintType.MainScreenBonusCard);
            if (hint == null) {
                return false;
            }

            LpLogger.LOG_I("Showing bonus card hint on main screen");
            // Stored in total milliseconds so IsBonusCardHintOnMainScreenAvaliable can subtract it
            // directly from the current time.
            Engine.Instance.Model.HintBonusCardOnMainScreenShownTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.Now);
            Engine.ScheduleSaveModelImmediately();

            LpBackend.Instance.Frontend.ShowBonusCardHintOnMainScreen(hint);

            OnStartShowingHint(HintType.MainScreenBonusCard);
            Engine.Instance.Analytics.HINT_OPENED(hint.Type);

            return true;
        }

        /// <summary>
        /// выйстпит главный экран Действующее лицо: Пользователь
        /// Ментальная модель
        /// пользователь видит весь смысл в том, чтобы отсканировать
        /// свою бонусную карту, и поэтому несильно пугается ошибки в виде ссобщения на бонусную карту
        /// </summary>
        static bool IsBonusCardHintOnMainScreenAvaliable() {
            // The debug switch skips every model and message check but still respects the per-run
            // flag and the busy state.
            if (OLOLO_HINTS_DEBUG_MODE_SHOW_ALWAYS && !_wasBonusCardOnMainScreenShown && !IsShowingHintNow) {
                LpLogger.LOG_D("OLOLO_HINTS_DEBUG_MODE_SHOW_ALWAYS is on for MainScreenBonusCard hint");
                return true;
            }

            // 1000 * 60 * 30 = 1,800,000 ms. Shown at T and checked at T + 1,200,000: the
            // difference is below the limit, so the hint is blocked. At T + 1,800,000 the
            // difference equals the limit, the strict comparison fails, and the hint is allowed
            // again.
            var halfAnHourInMillis = 1000 * 60 * 30;
            var isHintWasShownInLast30Min = (LpDateTime.DateTimeTotalMillis(LpDateTime.Now) -
                                             Engine.Instance.Model.HintBonusCardOnMainScreenShownTimestamp <
                                             halfAnHourInMillis);

            // All conditions must hold: not yet shown in this run, the user has a bonus card, no
            // message is showing or being prepared, the cooldown has passed, no hint is on screen,
            // and the bonus card is not yet validated.
            var result =
                !_wasBonusCardOnMainScreenShown &&
                Engine.Instance.Model.BonusCard != null &&
                !Engine.Instance.MessageCenter.IsMessageShowing &&
                !isHintWasShownInLast30Min &&
                !IsShowingHintNow &&
                !Engine.Instance.MessageCenter.IsMessageShowingOrPreparingToShow &&
                !Engine.Instance.Model.UserValidatedBonusCard;

            // The refusal is logged with each factor so a missing hint can be traced from the log.
            if (!result) {
                LpLogger.LOG_I("Cant show MainScreenBonusCard hint: _wasBonusCardOnMainScreenShown=" +
                               _wasBonusCardOnMainScreenShown +
                               " Engine.Instance.Model.BonusCard != null" + (Engine.Instance.Model.BonusCard != null) +
                               " Engine.Instance.MessageCenter.IsMessageShowing=" +
                               Engine.Instance.MessageCenter.IsMessageShowing +
                               " isHintWasShownInLast30Min=" + isHintWasShownInLast30Min +
                               " IsShowingHintNow=" + IsShowingHintNow +
                               " Engine.Instance.Model.UserValidatedBonusCard=" +
                               Engine.Instance.Model.UserValidatedBonusCard);
            }

            return result;
        }

        /// <summary>
        /// Removes every hint from the main screen, not just this one. OnEndShowingHint runs before
        /// the analytics event, so deferred commands start before the close is reported.
        /// </summary>
        public static void CloseBonusCardHintOnMainScreen() {
            LpBackend.Instance.Frontend.RemoveAllHintsFromMainScreen();
            OnEndShowingHint(HintType.MainScreenBonusCard);

            Engine.Instance.Analytics.HINT_CLOSED(HintType.MainScreenBonusCard);
        }

        #endregion

        #region MainScreenFirstPresent hint

        /// <summary>
        /// Unlike the bonus card hint, no timestamp is written; repeats are limited only by the
        /// per-run flag and the first-launch rule in the predicate.
        /// </summary>
        public static bool TryToShowFirstPresentHintOnMainScreen() {
            if (!IsFirstPresentHintOnMainScreenAvaliable()) {
                return false;
            }

            var hint = Hint.GetHintByType(HintType.MainScreenFirstPresent);
            if (hint == null) {
                return false;
            }

            LpLogger.LOG_I("Showing first present hint on main screen");
            LpBackend.Instance.Frontend.ShowFirstPresentHintOnMainScreen(hint);

            OnStartShowingHint(HintType.MainScreenFirstPresent);
            Engine.Instance.Analytics.HINT_OPENED(hint.Type);

            return true;
        }

        /// <summary>
        /// выйстпит главный экран Действующее лицо: Пользователь
        /// Ментальная модель
        /// "мне не нравится этот подарок, который я могу получить за свои скудные баллы, я лучше тоже подожду 
        /// лучшего преса, а может еще халявяных баллов запасу", но последнее он может сделать, лишь зайдя на экран подарка
        /// </summary>
        static bool IsFirstPresentHintOnMainScreenAvaliable() {
            if (OLOLO_HINTS_DEBUG_MODE_SHOW_ALWAYS && !_wasFirstPresentOnMainScreenShown && !IsShowingHintNow) {
                LpLogger.LOG_D("OLOLO_HINTS_DEBUG_MODE_SHOW_ALWAYS is on for MainScreenFirstPresent hint");
                return true;
            }

            // The `as` cast yields null both when no card is returned and when the start card is
            // not a Present, and either case blocks the hint.
            var firstPresent = LpBackend.Instance.GetCard(Engine.Instance.Model.StartPresentId) as Present;
            // The start present must be among the model's shown cards, usable now and affordable.
            // With 120 points and a price of 100 the points check passes; with a price of 150 it
            // fails.
            var result = firstPresent != null &&
                         Engine.Instance.Model.AllShownCards.Contains(firstPresent) &&
                         !_wasFirstPresentOnMainScreenShown &&
                         Engine.IsFirstLaunchInHistory() && //показывать только 1 такую всплывайку на всю жизнь
                         firstPresent.CanUseNow() &&
                         !Engine.Instance.MessageCenter.IsMessageShowing &&
                         !Engine.Instance.MessageCenter.IsMessageShowingOrPreparingToShow &&
                         !IsShowingHintNow &&
                         Engine.Instance.Model.GetPointsAmount() >= firstPresent.GetPrice();

            // Refusals are logged only when the start present exists; a missing start present
            // fails without a log line.
            if (!result && firstPresent != null) {
                LpLogger.LOG_I("Cant show MainScreenFirstPresent hint: _wasFirstPresentOnMainScreenShown=" +
                               _wasFirstPresentOnMainScreenShown +
                               " Engine.Instance.MessageCenter.IsMessageShowing=" +
                               Engine.Instance.MessageCenter.IsMessageShowing +
                               " Engine.Instance.Model.CanUseStartPresentNow=" + firstPresent.CanUseNow() +
                               " IsShowingHintNow=" + IsShowingHintNow +
                               " GetPointsAmount >= firstPresent.Price=" +
                               (Engine.Instance.Model.GetPointsAmount() >= firstPresent.GetPrice()) +
                               " Engine.IsFirstLaunchInHistory=" + Engine.IsFirstLaunchInHistory());
            }

            return result;
        }

        /// <summary>
        /// Clears all main screen hints and then ends this hint, which also releases deferred
        /// message center commands.
        /// </summary>
        public static void CloseFirstPresentHintOnMainScreen() {
            LpBackend.Instance.Frontend.RemoveAllHintsFromMainScreen();
            OnEndShowingHint(HintType.MainScreenFirstPresent);

            Engine.Instance.Analytics.HINT_CLOSED(HintType.MainScreenFirstPresent);
        }

        #endregion

        #region PresentScreenPoints hint

        /// <summary>
        /// The checks run in order: feature switch, card type, hint content, then availability.
        /// Because the content lookup comes first, the predicate's refusal log appears only when
        /// this hint is configured.
        /// </summary>
        public static bool TryToShowPointsHintOnPresentScreen(int cardId) {
            if (Engine.Instance.Model.IsFeatureActive("hide_points_everywhere")) {
                return false;
            }

            // The pattern test is false for a missing card as well as for any non-Present card.
            if (!(LpBackend.Instance.GetCard(cardId) is Present)) {
                return false;
            }

            var hint = Hint.GetHintByType(HintType.PresentScreenPoints);
            if (hint == null) {
                return false;
            }

            if (!IsPointsHintAvaliable()) {
                return false;
            }

            LpLogger.LOG_I("Showing points hint on present hint");
            LpBackend.Instance.Frontend.ShowPointsHintOnPresentScreen(cardId, hint);

            OnStartShowingHint(HintType.PresentScreenPoints);
            Engine.Instance.Analytics.HINT_OPENED(hint.Type);

            return true;
        }

        /// <summary>
        /// выйстпит экран Подарка с любым подарком Действующее лицо: Пользователь
        /// воу, хоть немного утолил любопытство, сколько же там баллов
        /// если не первый раз на этом экране
        /// </summary>
        static bool IsPointsHintAvaliable() {
            // In debug mode this branch ignores the per-run flag, so the points hint can reappear
            // on every visit while nothing else is on screen.
            if (OLOLO_HINTS_DEBUG_MODE_SHOW_ALWAYS && !IsShowingHintNow) {
                LpLogger.LOG_D("OLOLO_HINTS_DEBUG_MODE_SHOW_ALWAYS is on for PresentScreenPoints hint");
                return true;
            }

            // No timestamp is involved; the hint is limited to the first launch and to one showing
            // per run.
            var result = Engine.IsFirstLaunchInHistory() && //показывать только 1 такую всплывайку на всю жизнь
                         !_wasPointsHintOnPresentScreenShown &&
                         !IsShowingHintNow &&
                         !Engine.Instance.MessageCenter.IsMessageShowingOrPreparingToShow &&
                         !Engine.Instance.MessageCenter.IsMessageShowing;

            if (!result) {
                LpLogger.LOG_I("Cant show PresentScreenPoints hint: _wasPointsHintOnPresentScreenShown=" +
                               _wasPointsHintOnPresentScreenShown +
                               " Engine.Instance.MessageCenter.IsMessageShowing=" +
                               Engine.Instance.MessageCenter.IsMessageShowing + " IsShowingHintNow=" + IsShowingHintNow +
                               " Engine.IsFirstLaunchInHistory=" + Engine.IsFirstLaunchInHistory());
            }

            return result;
        }

        /// <summary>
        /// Removes every hint on the present screen and then runs the shared end-of-hint steps.
        /// </summary>
        public static void ClosePointsHint() {
            LpBackend.Instance.Frontend.RemoveAllHintsFromPresentScreen();
            OnEndShowingHint(HintType.PresentScreenPoints);

            Engine.Instance.Analytics.HINT_CLOSED(HintType.PresentScreenPoints);
        }

        #endregion

        #region PresentScreenHowToGetPresent hint

        /// <summary>
        /// Because OnEndShowingHint sets no flag for this type, the only throttle on repeats is the
        /// 30-minute timestamp written below. The predicate also checks the card itself, so no
        /// separate type check is needed here.
        /// </summary>
        public static bool TryToShowGetPresentHintOnPresentScreen(int cardId) {
            if (Engine.Instance.Model.IsFeatureActive("hide_points_everywhere")) {
                return false;
            }

            if (!IsGetPresentHintAvaliable(cardId)) {
                return false;
            }

            var hint = Hint.GetHintByType(HintType.PresentScreenHowToGetPresent);
            if (hint == null) {
                return false;
            }

            LpLogger.LOG_I("Showing 'How to get present' hint on present hint");
            // Saved right away so the cooldown in IsGetPresentHintAvaliable applies from this
            // showing.
            Engine.Instance.Model.HintGetPresentComixShownTimestamp =
                LpDateTime.DateTimeTotalMillis(LpDateTime.Now); //запомнить текущий timestamp
            Engine.ScheduleSaveModelImmediately();

            LpBackend.Instance.Frontend.ShowGetPresentHintOnPresentScreen(cardId, hint);

            OnStartShowingHint(HintType.PresentScreenHowToGetPresent);
            Engine.Instance.Analytics.HINT_OPENED(hint.Type);

            return true;
        }

        /// <summary>
        /// выйстпит экран Подарка с подарком, которого вы можете получить Действующее лицо: Пользователь
        /// Ментальная модель
        /// ура, наконец я нашел этот подарок, в который были вложены баллы, которые пришли ко мне в кошелек;
        /// Теперь я понимаю, что я был неправ, что я наделал ошибок из-за лени или не обратил внимания на хинт,
        /// теперь я просто сканирую баркод
        /// если не первый раз на этом экране и по времени за 30 минут показывали всплывайку
        /// </summary>
        static bool IsGetPresentHintAvaliable(int cardId) {
            if (OLOLO_HINTS_DEBUG_MODE_SHOW_ALWAYS && !IsShowingHintNow) {
                LpLogger.LOG_D("OLOLO_HINTS_DEBUG_MODE_SHOW_ALWAYS is on for PresentScreenHowToGetPresent hint");
                return true;
            }

            // Same 1,800,000 ms window as the bonus card hint, measured against
            // HintGetPresentComixShownTimestamp.
            var halfAnHourInMillis = 1000 * 60 * 30;
            var isHintWasShownInLast30Min = (LpDateTime.DateTimeTotalMillis(LpDateTime.Now) -
                                             Engine.Instance.Model.HintGetPresentComixShownTimestamp <
                                             halfAnHourInMillis);

            // Returns null for a missing card or a non-Present card, and that makes the result
            // false.
            var present = LpBackend.Instance.GetCard(cardId) as Present;
            // Offered only when the user can afford and use this present but has not validated one
            // yet, the cooldown has passed, nothing else is showing, and the remote-validation
            // feature is off.
            var result = present != null &&
                         Engine.Instance.Model.GetPointsAmount() >= present.GetPrice() &&
                         present.CanUseNow() &&
                         !Engine.Instance.Model.UserValidatedPresent &&
                         !isHintWasShownInLast30Min &&
                         !IsShowingHintNow &&
                         !Engine.Instance.MessageCenter.IsMessageShowingOrPreparingToShow &&
                         !Engine.Instance.MessageCenter.IsMessageShowing &&
                         !Engine.Instance.Model.IsFeatureActive("remote-validation");

            // Refusals are logged only for an existing present; a wrong card id fails without a
            // log line.
            if (!result && present != null) {
                LpLogger.LOG_I("Cant show PresentScreenHowToGetPresent hint: Engine.Instance.Model.UserValidatedPresent=" +
                               Engine.Instance.Model.UserValidatedPresent + " isHintWasShownInLast30Min=" +
                               isHintWasShownInLast30Min + " Engine.Instance.MessageCenter.IsMessageShowing=" +
                               Engine.Instance.MessageCenter.IsMessageShowing +
                               " Engine.Instance.Model.CanUseStartPresentNow=" + present.CanUseNow() +
                               " IsShowingHintNow=" + IsShowingHintNow +
                               " GetPointsAmount >= present.Price=" +
                               (Engine.Instance.Model.GetPointsAmount() >= present.GetPrice()) +
                               " Engine.Instance.Model.IsFeatureActive(Feature.REMOTE_VALIDATION)=" +
                               Engine.Instance.Model.IsFeatureActive("remote-validation"));
            }

            return result;
        }

        /// <summary>
        /// Clears the whole present screen's hints and then ends this hint.
        /// </summary>
        public static void CloseGetPresentHintOnPresentScreen(int cardId) {
            LpBackend.Instance.Frontend.RemoveAllHintsFromPresentScreen();
            OnEndShowingHint(HintType.PresentScreenHowToGetPresent);

            Engine.Instance.Analytics.HINT_CLOSED(HintType.PresentScreenHowToGetPresent);
        }

        #endregion

        #region SumScreenHowToUseBonusCard hint

        /// <summary>
        /// Has no per-run flag; repeats are limited only by the 30-minute window on
        /// HintUseBonusCardComixShownTimestamp, plus the validation, busy, message and
        /// remote-validation checks.
        /// </summary>
        static bool IsValidateBonusCardHintAvaliable() {
            if (OLOLO_HINTS_DEBUG_MODE_SHOW_ALWAYS && !IsShowingHintNow) {
                LpLogger.LOG_D("OLOLO_HINTS_DEBUG_MODE_SHOW_ALWAYS is on for SumScreenHowToUseBonusCard hint");
                return true;
            }

            // 1,800,000 ms again. A showing 10 minutes ago (600,000 ms) blocks the hint; one 31
            // minutes ago (1,860,000 ms) allows it.
            var halfAnHourInMillis = 1000 * 60 * 30;
            var isHintWasShownInLast30Min = (LpDateTime.DateTimeTotalMillis(LpDateTime.Now) -
                                             Engine.Instance.Model.HintUseBonusCardComixShownTimestamp <
                                             halfAnHourInMillis);

            var result = !Engine.Instance.Model.UserValidatedBonusCard &&
                         !IsShowingHintNow &&
                         !Engine.Instance.MessageCenter.IsMessageShowingOrPreparingToShow &&
                         !isHintWasShownInLast30Min &&
                         !Engine.Instance.MessageCenter.IsMessageShowing &&
                         !Engine.Instance.Model.IsFeatureActive("remote-validation");

            if (!result) {
                LpLogger.LOG_I("Cant show SumScreenHowToUseBonusCard hint: Engine.Instance.Model.UserValidatedBonusCard=" +
                               Engine.Instance.Model.UserValidatedBonusCard + " isHintWasShownInLast30Min=" +
                               isHintWasShownInLast30Min + " Engine.Instance.MessageCenter.IsMessageShowing=" +
                               Engine.Instance.MessageCenter.IsMessageShowing + " IsShowingHintNow=" + IsShowingHintNow +
                               " Engine.Instance.Model.IsFeatureActive(Feature.REMOTE_VALIDATION)=" +
                               Engine.Instance.Model.IsFeatureActive("remote-validation"));
            }

            return result;
        }

        /// <summary>
        /// Returns nothing, so callers cannot tell whether the hint appeared. The timestamp is
        /// written and saved before the frontend call, as with the other cooldown hints.
        /// </summary>
        public static void TryToShowValidateBonusCardHintOnSumInputScreen() {
            if (!IsValidateBonusCardHintAvaliable()) {
                return;
            }

            var hint = Hint.GetHintByType(HintType.SumScreenHowToUseBonusCard);
            if (hint == null) {
                return;
            }

            LpLogger.LOG_I("Showing 'How to use bonuscard' hint on bonuscard sum input screen");

            Engine.Instance.Model.HintUseBonusCardComixShownTimestamp =
                LpDateTime.DateTimeTotalMillis(LpDateTime.Now); //запомнить текущий timestamp
            Engine.ScheduleSaveModelImmediately();

            LpBackend.Instance.Frontend.ShowValidateBonusCardHintOnSumInputScreen(hint);

            OnStartShowingHint(HintType.SumScreenHowToUseBonusCard);
            Engine.Instance.Analytics.HINT_OPENED(hint.Type);
        }

        /// <summary>
        /// выйстпит экран ввода суммы чека, который освещен бонусной картой, на котором еще не подтверждали бонусную карту
        /// Действующее лицо: Пользователь
        /// Ментальная модель
        /// ура, наконец я нашел этот экран, на котором я могу ввести сумму своей покупки;
        /// Теперь я понимаю, что я был неправ, что я наделал ошибок из-за лени или не обратил внимания на хинт,
        /// теперь я просто сканирую баркод
        /// если время за 30 минут показывали всплывайку или не первый раз на этом экране
        /// </summary>
        public static void CloseValidateBonusCardHint() {
            // Clears the sum input screen's hints, then ends this hint and reports the close.
            LpBackend.Instance.Frontend.RemoveAllHintsFromSumInputScreen();
            OnEndShowingHint(HintType.SumScreenHowToUseBonusCard);

            Engine.Instance.Analytics.HINT_CLOSED(HintType.SumScreenHowToUseBonusCard);
        }

        #endregion

        #region MainScreenDoNotForgetBonusCard02 hint

        /// <summary>
        /// Has no per-run flag and no cooldown of its own. It depends on how long ago the bonus
        /// card validation screen was last shown.
        /// </summary>
        static bool IsExitPresentValidationHintAvaliable() {
            if (OLOLO_HINTS_DEBUG_MODE_SHOW_ALWAYS && !IsShowingHintNow) {
                LpLogger.LOG_D("OLOLO_HINTS_DEBUG_MODE_SHOW_ALWAYS is on for MainScreenDoNotForgetBonusCard hint");
                return true;
            }

            // 3 * 60 * 60 * 1000 = 10,800,000 ms, three hours. If the validation screen was shown
            // two hours ago (7,200,000 ms), the hint is skipped. After four hours (14,400,000 ms)
            // the strict greater-than passes.
            const int maxTimeAfterLastBCValidationToSkipHint = 3 * 60 * 60 * 1000;
            // TryToShowExitPresentValidationHint does not write
            // BonusCardValidationScreenShownTimestamp, and OnEndShowingHint sets no flag for this
            // type. Once three hours have passed, only the busy, message and feature checks decide
            // whether it is offered.
            var result =
                !IsShowingHintNow &&
                Engine.Instance.Model.BonusCard != null &&
                !Engine.Instance.MessageCenter.IsMessageShowingOrPreparingToShow &&
                (LpDateTime.DateTimeTotalMillis(LpDateTime.Now) -
                 Engine.Instance.Model.BonusCardValidationScreenShownTimestamp >
                 maxTimeAfterLastBCValidationToSkipHint) && //новое условия
                !Engine.Instance.MessageCenter.IsMessageShowing &&
                !Engine.Instance.Model.IsFeatureActive("remote-validation");

            if (!result) {
                LpLogger.LOG_I("Cant show ExitPresentValidation hint: Engine.Instance.Model.BonusCard != null" +
                               (Engine.Instance.Model.BonusCard != null) +
                               " (CurrentTimestampMilis - ValidationScreenShownTimestamp) > maxTimeAfterLastBCValidationToSkipHint=" +
                               (LpDateTime.DateTimeTotalMillis(LpDateTime.Now) -
                                Engine.Instance.Model.BonusCardValidationScreenShownTimestamp >
                                maxTimeAfterLastBCValidationToSkipHint) +
                               " Engine.Instance.MessageCenter.IsMessageShowing=" +
                               Engine.Instance.MessageCenter.IsMessageShowing + " IsShowingHintNow=" + IsShowingHintNow +
                               " Engine.Instance.Model.IsFeatureActive(Feature.REMOTE_VALIDATION)=" +
                               Engine.Instance.Model.IsFeatureActive("remote-validation"));
            }

            return result;
        }

        /// <summary>
        /// Shows the reminder without writing any timestamp or model field, unlike the
        /// cooldown-based hints.
        /// </summary>
        public static void TryToShowExitPresentValidationHint() {
            if (!IsExitPresentValidationHintAvaliable()) {
                return;
            }

            var hint = Hint.GetHintByType(HintType.MainScreenDoNotForgetBonusCard);
            if (hint == null) {
                return;
            }

            LpLogger.LOG_I("Showing 'Don't forget bonuscard' hint on bonuscard sum input screen");
            LpBackend.Instance.Frontend.ShowExitPresentValidationHintOnMainScreen(hint);

            OnStartShowingHint(HintType.MainScreenDoNotForgetBonusCard);
            Engine.Instance.Analytics.HINT_OPENED(hint.Type);
        }

        /// <summary>
        /// Выйстпит когда в последний раз пользователь был на экране валидации бонусной карты
        /// если это было раньше, чем
        /// (CurrentTimestampMilis - ValidationScreenShownTimestamp) > maxTimeAfterLastBCValidationToSkipHint
        /// Действующее лицо: Пользователь
        /// Ментальная модель
        /// "так, а не забыл ли я отсканировать бонусную карту?", если сам вспомнить не получается, то ему
        /// напомнит эта всплывайка
        /// </summary>
        public static void CloseExitPresentValidationHint() {
            // Clears all main screen hints, then ends this hint and reports the close.
            LpBackend.Instance.Frontend.RemoveAllHintsFromMainScreen();
            OnEndShowingHint(HintType.MainScreenDoNotForgetBonusCard);

            Engine.Instance.Analytics.HINT_CLOSED(HintType.MainScreenDoNotForgetBonusCard);
        }

        #endregion

        #region DigitalQrCodeButton hint

            /// <summary>
            /// Builds its hint from the partner's DigitalCodeValidationHintText instead of looking
            /// one up with Hint.GetHintByType. It then places that hint in PartnerInfo.Hints so the
            /// list and the frontend refer to the same object.
            /// </summary>
            public static void TryToShowDigitalQrCodeButtonHintOnLoyaltyCardScreen() {
                if (!IsDigitalQrCodeButtonHintAvaliable()) {
                    return;
                }

                //найти и удалить хинт, а то он не покажется, так как такой же Id
                var oldHint = Engine.Instance.Model.PartnerInfo.Hints.FirstOrDefault(h
                    => h.Type == HintType.DigitalQrCodeButtonHint);
                // FirstOrDefault finds only the first entry of this type, so only that one is
                // removed before the new hint is added.
                if (oldHint != null) {
                    Engine.Instance.Model.PartnerInfo.Hints.Remove(oldHint);
                }

                // Only the type and text are supplied; the remaining constructor arguments are
                // passed as null.
                var hint = new Hint(HintType.DigitalQrCodeButtonHint, Engine.Instance.Model.PartnerInfo.DigitalCodeValidationHintText, null, null, null);

                Engine.Instance.Model.PartnerInfo.Hints.Add(hint); 
                
                LpBackend.Instance.Frontend.ShowDigitalQrCodeButtonHintOnLoyaltyCardScreen(hint);

                OnStartShowingHint(HintType.DigitalQrCodeButtonHint);
                Engine.Instance.Analytics.HINT_OPENED(hint.Type);

                // Stored on the model rather than in a static flag, so
                // IsDigitalQrCodeButtonHintAvaliable refuses the hint after a showing even across
                // Init calls.
                Engine.Instance.Model.WasDigitalCodeHintShown = true; 
            }


            public static void CloseDigitalQrCodeButtonHintOnLoyaltyCardScreen() {
                // Set again on close, before OnEndShowingHint requests its save, so the flag is
                // set whichever of the two paths runs.
                Engine.Instance.Model.WasDigitalCodeHintShown = true;
                LpBackend.Instance.Frontend.RemoveAllHintsFromLoyaltyValidationScreen();
                OnEndShowingHint(HintType.DigitalQrCodeButtonHint);

                Engine.Instance.Analytics.HINT_CLOSED(HintType.DigitalQrCodeButtonHint);
            }

            /// <summary>
            /// Unlike the other predicates, this one does not check the message center; it refuses
            /// only while a hint is on screen, after bonus card validation, or once either shown
            /// flag is set.
            /// </summary>
            private static bool IsDigitalQrCodeButtonHintAvaliable() {
                if (OLOLO_HINTS_DEBUG_MODE_SHOW_ALWAYS && !IsShowingHintNow) {
                    LpLogger.LOG_D("OLOLO_HINTS_DEBUG_MODE_SHOW_ALWAYS is on for DigitalQrCodeButtonHint hint");
                    return true;
                }

                return !IsShowingHintNow &&
                    !Engine.Instance.Model.UserValidatedBonusCard &&
                    !_wasDigitalCodeHintShown &&
                    !Engine.Instance.Model.WasDigitalCodeHintShown;
            }
        #endregion
    }
}
