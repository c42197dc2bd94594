/*
 * Runs one sync round: builds a SyncRequest from what the client has collected, posts it, parses
 * the SyncResponse and folds it into the shared model. Under Model.Lock it first drops from the
 * model what the request delivered, then copies the server state in. Only after the lock is
 * released does it schedule a model save and hand the messages to the MessageCenter. A forced
 * update ends the run at that point. Otherwise a polite update is reported, one follow-up task is
 * scheduled for each data set whose version changed, and the optional continuation runs last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.CacheFolder;
using BackendLibrary.LogFolder;
using Engine = BackendLibrary.Backend.EngineFolder.Engine;

namespace BackendLibrary.Backend.TasksFolder
{
    /// <summary>
    /// Отправляет серверу накопленное клиентом и применяет его ответ: баллы, разделы, карты, сообщения, настройки; запускает
    /// синхронизацию меню, геозон, сертификатов, текстов, информации о партнере и данных пользователя, если их версия на сервере
    /// другая; затем выполняет продолжение.
    /// </summary>
    public class SyncTask : Task
    {
        /// <summary>
        /// Runs only after a sync that ends without an exception or a forced update.
        /// </summary>
        private readonly Action _continuationAction;

        public SyncTask(bool isNecessaryTask = false, Action continuationAction = null)
            : base("SyncTask", isNecessaryTask)
        {
            _continuationAction = continuationAction;
        }

        public override void ExecuteTask()
        {
            var request = new SyncRequest();
            var requestString = request.GenerateRequestAndCatchExceptions();
            if (string.IsNullOrWhiteSpace(requestString))
            {
                throw new LpEmptyRequestException();
            }

            // Necessary syncs get three send attempts; others get one.
            int retriesCount = IsNecessaryTask ? 3 : 1;
            string responseString = ServerRequester.SendPostRequest(requestString, "sync", retriesCount).Result;
            if (string.IsNullOrWhiteSpace(responseString))
            {
                throw new LpNoResponseException();
            }

            var response = new SyncResponse(responseString);
            // Removing sent items and applying the response share one lock, so no other thread
            // sees the model between the two steps.
            lock (Model.Lock)
            {
                RemoveSent(request, response);
                ApplyResponseToModel(response);
            }
            // The save is scheduled here, after the lock is released.
            Engine.ScheduleSaveModelImmediately();
            foreach (var message in response.Messages)
            {
                Engine.Instance.MessageCenter.AddMessage(message);
            }
            // A forced update returns before follow-up tasks are scheduled and before the
            // continuation runs.
            if (response.UpdateInfo != null && response.UpdateInfo.UpdateType == UpdateType.Force)
            {
                Engine.OnForceUpdateCame(response.UpdateInfo);
                return;
            }
            if (response.UpdateInfo != null)
            {
                Engine.OnPoliteUpdateCame(response.UpdateInfo);
            }
            ScheduleChangedData(response);

            if (_continuationAction != null)
            {
                _continuationAction();
            }
        }

        /// <summary>
        /// Clears what the server has now received. Each list loses the entries the request
        /// carried. Single values such as the promo code are cleared only if they still equal what
        /// was sent, so a value the user changed during the round trip survives.
        /// </summary>
        private static void RemoveSent(SyncRequest request, SyncResponse response)
        {
            var model = Engine.Instance.Model;
            model.ApplyPendingResponses(response.PendingResponses);
            foreach (var pendingResponse in response.PendingResponses.Where(pending => pending.RejectedReason != null))
            {
                LpLogger.LOG_W("Pending of card " + pendingResponse.CardId + " rejected: " + pendingResponse.RejectedReason);
            }
            // RemoveAll with the request list's Contains keeps items added after the request was
            // built, because those are not in the request's lists.
            model.FeedbackRecords.RemoveAll(request.FeedbackRecords.Contains);
            model.UserSocialPosts.RemoveAll(request.SocialPosts.Contains);
            // Each account in the request loses only the likes that the request carried.
            foreach (var account in request.SocialAccounts)
            {
                account.Likes.RemoveAll(request.Likes.Contains);
            }
            if (model.UserLikeTripadvisor == request.TripadvisorLike)
            {
                model.UserLikeTripadvisor = null;
            }
            foreach (var pushId in request.PushIds)
            {
                PushCache.DeleteId(pushId);
            }
            if (model.EnteredPromoCode == request.EnteredPromoCode)
            {
                model.ClearPromoCode();
            }
            model.IsSubscriptionToPushChanged = false;
        }

        private static void ApplyResponseToModel(SyncResponse response)
        {
            var model = Engine.Instance.Model;
            model.LastSyncTimestampServer = response.CurrentServerTimestamp;
            model.LastSyncTimestamp = LpDateTime.Now;
            model.SetPointsAmount(response.Points);
            model.Features = response.Features;
            model.ImageServers = response.ImageServers;
            // The first image server becomes current only when none is chosen yet; a current
            // server is kept even if the new list differs.
            if (Engine.CurrentImageServer == null && model.ImageServers.Count > 0)
            {
                Engine.CurrentImageServer = model.ImageServers[0];
            }
            model.PPServerAddress = response.PPServerAddress;
            model.UserDataServerAddress = response.UserDataServerAddress;
            model.StartPresentId = response.StartPresentId;
            model.CanUseStartPresentNow = response.CanUseStartPresentNow;
            model.CantUseStartPresentReason = response.CantUseStartPresentReason;
            model.PromoCodeEnabled = response.PromoCodeEnabled;
            model.TextToAskPromoCode = response.TextToAskPromoCode;
            model.TextToEnterPromoCode = response.TextToEnterPromoCode;
            model.AskToLeaveMarketFeedback = response.AskToLeaveMarketFeedback;
            model.NeedToAskFeedbackAfterBonuscardValidation = response.NeedToAskFeedbackAfterBonuscardValidation;
            model.LogLevel = response.LogLevel;
            LpLogger.MinLevelToServer = response.LogLevel;
            model.OffersSectionId = response.OffersSectionId;
            model.PresentsSecionId = response.PresentsSectionId;
            model.OpenUrlTriggerCardId = response.OpenUrlTriggerCardId;
            model.TimeZoneOffset = response.TimeZoneOffset;

            // Sections and both card lists are reconciled by id and version. The three special
            // cards below are passed through as received, null included.
            ApplyList(model.Sections, response.Sections, section => section.Id, section => section.Version,
                model.AddSection, model.UpdateSection, model.RemoveSection);
            ApplyList(model.HiddenCards, response.HiddenCards, card => card.Id, card => card.Version,
                model.AddCardToHidden, model.UpdateCardInHidden, model.RemoveCardFromHidden);
            ApplyList(model.ShownCards, response.ShownCards, card => card.Id, card => card.Version,
                model.AddCardToShown, model.UpdateCardInShown, model.RemoveCardFromShown);
            model.SetBonusCard(response.BonusCard);
            model.SetDiscountCard(response.DiscountCard);
            model.SetPayWithPointsCard(response.PayWithPointsCard);

            // A coupon referenced by a message is flagged before the message is stored; a message
            // whose CardId matches no coupon is only stored.
            foreach (var message in response.Messages)
            {
                var coupon = model.GetCard(message.CardId) as Coupon;
                if (coupon != null)
                {
                    coupon.WasUsedInMessageWithCard = true;
                }
                model.Messages.Add(message);
            }
            // Sorting happens once, after all sections are added, updated or removed.
            model.SortSections();
        }

        /// <summary>
        /// Приводит список модели к присланному: новое добавляет, другую версию заменяет, отсутствующее в ответе убирает.
        /// </summary>
        private static void ApplyList<T>(List<T> current, List<T> received, Func<T, int> id, Func<T, long> version,
            Action<T> add, Action<T> update, Action<int> remove) where T : class
        {
            // Removals come first, over a ToList snapshot, so remove can change current while the
            // loop runs. Example: current holds id 1 at version 1 and id 2 at version 1, and
            // received holds id 2 at version 2 and id 3 at version 1. Id 1 is removed, id 2 is
            // updated because its version differs, and id 3 is added.
            foreach (T old in current.Where(item => received.All(newItem => id(newItem) != id(item))).ToList())
            {
                remove(id(old));
            }
            foreach (T item in received)
            {
                // Items are matched by id only; an equal version means nothing is done.
                T old = current.FirstOrDefault(oldItem => id(oldItem) == id(item));
                if (old == null)
                {
                    add(item);
                }
                else if (version(old) != version(item))
                {
                    update(item);
                }
            }
        }

        /// <summary>
        /// Compares each version in the response with the local one and schedules one task per
        /// mismatch; the tasks are scheduled here, not run.
        /// </summary>
        private static void ScheduleChangedData(SyncResponse response)
        {
            var model = Engine.Instance.Model;
            if (response.TextsVersion != model.TextsVersion)
            {
                Engine.ScheduleUpdateTexts();
            }
            // A missing PartnerInfo always triggers an update.
            if (model.PartnerInfo == null || response.PartnerInfoVersion != model.PartnerInfo.Version)
            {
                Engine.ScheduleUpdatePartnerInfo();
            }
            // With no local menu the local version counts as 0, so a menu-version of 0 from the
            // server schedules nothing.
            if (response.MenuVersion != (model.Menu == null ? 0 : model.Menu.Version))
            {
                Engine.ScheduleTask(new SyncMenuTask());
            }
            if (response.GeofencesVersion != model.GeofenceVersion)
            {
                Engine.ScheduleTask(new SyncGeofencesTask());
            }
            if (response.GiftCertificatesVersion != model.GiftCertificateVersion)
            {
                Engine.ScheduleTask(new SyncGiftCertificatesTask());
            }
            // The user-data version is checked against the local last-edit timestamp, and a
            // mismatch sends the local data through SendUserDataTask.
            if (response.UserDataVersion != model.UserDataLastEditTimestamp)
            {
                Engine.ScheduleTask(new SendUserDataTask());
            }
        }
    }
}
