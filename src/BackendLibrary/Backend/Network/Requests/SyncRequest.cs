/*
 * Builds the sync request, the client's bulk upload. While holding Model.Lock, it copies into
 * public properties: the model's feedback records, user social posts, the non-null social accounts
 * and their likes, the Tripadvisor like, the cached push ids and the entered promo code. It then
 * writes these together with push settings, data versions, pendings and personal-info answers.
 * WritePending, WriteSocialAccount and WriteLike each produce one element and are invoked for
 * every item of a list.
 */
using System.Collections.Generic;
using System.Linq;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.CacheFolder;
using BackendLibrary.SocialNetworks;

namespace BackendLibrary.Backend.Network.Requests
{
    /// <summary>
    /// Все, что накопил клиент: pending-и, отзывы, ответы на вопросы анкеты, посты, аккаунты и лайки в соцсетях, неотправленные
    /// push-id, введенный промокод, push-токен и подписку, ответ на просьбу оценить приложение и версии данных, которые у него есть.
    /// Отправленное запоминается: SyncTask убирает его из модели, когда сервер ответил.
    /// </summary>
    public class SyncRequest : Request
    {
        /// <summary>
        /// These properties are set only inside Generate, so they are null until Generate has run.
        /// </summary>
        public List<FeedbackRecord> FeedbackRecords { get; private set; }
        public List<SocialPost> SocialPosts { get; private set; }
        public List<SocialAccount> SocialAccounts { get; private set; }
        public List<Like> Likes { get; private set; }
        /// <summary>
        /// Taken by reference from the model. When it is null, no tripadvisor-like element is
        /// written.
        /// </summary>
        public Like TripadvisorLike { get; private set; }
        public List<string> PushIds { get; private set; }
        /// <summary>
        /// Stored in the snapshot even when HasPromoCode is false and no attribute is written.
        /// </summary>
        public int EnteredPromoCode { get; private set; }

        public SyncRequest()
            : base("sync")
        {
        }

        public override void Generate()
        {
            // The lock is held across both snapshotting and writing, so code that takes the same
            // lock cannot change the model between the copies and the XML built from them.
            lock (Model.Lock)
            {
                Model model = Engine.Instance.Model;
                // ToList makes new lists, so these properties keep exactly what was written even
                // if the model's collections change afterwards.
                FeedbackRecords = model.FeedbackRecords.ToList();
                SocialPosts = model.UserSocialPosts.ToList();
                // The order is Facebook, VKontakte, Twitter, Odnoklassniki. Accounts that are null
                // are dropped, so SocialAccounts holds between zero and four entries in that
                // order.
                SocialAccounts = new[] { model.FacebookAccount, model.VkontakteAccount, model.TwitterAccount, model.OdnoklassnikiAccount }
                    .Where(account => account != null).ToList();
                // Flattens every remaining account's likes into one list. Each account's Likes
                // must be non-null, or SelectMany throws.
                Likes = SocialAccounts.SelectMany(account => account.Likes).ToList();
                TripadvisorLike = model.UserLikeTripadvisor;
                // PushCache.Load returning null is treated as having no push ids to send.
                PushIds = PushCache.Load() ?? new List<string>();
                EnteredPromoCode = model.EnteredPromoCode;

                // Writing starts only once every snapshot is taken. All root attributes below are
                // written before the first child list, because XmlWriter rejects attributes after
                // element content.
                StartRequest();
                Writer.WriteAttribute("device-token", model.DeviceToken);
                Writer.WriteAttribute("subscription-to-push", model.SubscriptionToPush);
                Writer.WriteAttribute("subscription-to-push-changed", model.IsSubscriptionToPushChanged);
                Writer.WriteAttribute("rate-app-on-market-answer", model.RateAppOnMarketAnswer);
                // The entered-promo-code attribute appears only when the model reports a promo
                // code.
                if (model.HasPromoCode())
                {
                    Writer.WriteAttribute("entered-promo-code", model.EnteredPromoCode);
                }
                Writer.WriteAttribute("texts-version", model.TextsVersion);
                // Partner info and menu versions fall back to 0 when that data is null, matching
                // GetPartnerInfoRequest and SyncMenuRequest.
                Writer.WriteAttribute("partner-info-version", model.PartnerInfo == null ? 0 : model.PartnerInfo.Version);
                Writer.WriteAttribute("menu-version", model.Menu == null ? 0 : model.Menu.Version);
                Writer.WriteAttribute("geofences-version", model.GeofenceVersion);
                Writer.WriteAttribute("gift-certificates-version", model.GiftCertificateVersion);
                // The user data last edit timestamp is sent under the name user-data-version.
                Writer.WriteAttribute("user-data-version", model.UserDataLastEditTimestamp);
                // Pendings are enumerated straight from the model under the lock and are not
                // copied into a property.
                Writer.WriteItems("pendings", model.Pendings, WritePending);
                // Each feedback record becomes an element with its type, ccid, grade and
                // timestamp. The text is a CDATA child that is omitted when null.
                Writer.WriteItems("feedback-records", FeedbackRecords, record =>
                {
                    Writer.WriteStartElement("feedback-record");
                    Writer.WriteAttribute("type", record.Type);
                    Writer.WriteAttribute("ccid", record.Ccid);
                    Writer.WriteAttribute("grade", record.Grade);
                    Writer.WriteAttribute("timestamp", record.Timestamp);
                    Writer.WriteText("text", record.Text);
                    Writer.WriteEndElement();
                });
                // This is the same answers list SendUserDataRequest writes, built from the
                // personal-info questions held by LpBackend.
                Writer.WriteAnswers(LpBackend.Instance.PersonalInfoQuestions);
                Writer.WriteItems("social-posts", SocialPosts, post =>
                {
                    Writer.WriteStartElement("social-post");
                    Writer.WriteAttribute("network", post.Network);
                    Writer.WriteText("text", post.Text);
                    Writer.WriteEndElement();
                });
                // Each account element nests its own likes list, so the likes written here are the
                // same objects collected into Likes.
                Writer.WriteItems("social-accounts", SocialAccounts, WriteSocialAccount);
                // Unlike the social likes, the Tripadvisor like stands alone at the top level,
                // outside any list.
                if (TripadvisorLike != null)
                {
                    WriteLike("tripadvisor-like", TripadvisorLike);
                }
                // Each push id becomes a CDATA push-id element. An empty snapshot still writes an
                // empty push-ids element.
                Writer.WriteItems("push-ids", PushIds, pushId => Writer.WriteText("push-id", pushId));
                EndRequest();
            }
        }

        /// <summary>
        /// &lt;pending pending-type card-id amount multiplier discount points-spent use-timestamp qr-code&gt;
        /// &lt;validation-info client-coupon-id generation-timestamp server-id/&gt;&lt;/pending&gt;
        /// </summary>
        private void WritePending(Pending pending)
        {
            Writer.WriteStartElement("pending");
            Writer.WriteAttribute("pending-type", pending.PendingType);
            Writer.WriteAttribute("card-id", pending.CardId);
            Writer.WriteAttribute("amount", pending.Amount);
            Writer.WriteAttribute("multiplier", pending.Multiplier);
            Writer.WriteAttribute("discount", pending.Discount);
            Writer.WriteAttribute("points-spent", pending.PointsSpent);
            Writer.WriteAttribute("use-timestamp", pending.UseTimestamp);
            Writer.WriteAttribute("qr-code", pending.QRCode);
            // ValidationInfo is dereferenced without a check, so every pending must carry one, or
            // Generate throws and the request becomes null.
            Writer.WriteStartElement("validation-info");
            Writer.WriteAttribute("client-coupon-id", pending.ValidationInfo.ClientCouponId);
            Writer.WriteAttribute("generation-timestamp", pending.ValidationInfo.GenerationTimestamp);
            Writer.WriteAttribute("server-id", pending.ValidationInfo.ServerId);
            // The first end closes validation-info and the second closes pending. Swapping or
            // dropping one would misnest every following pending.
            Writer.WriteEndElement();
            Writer.WriteEndElement();
        }

        /// <summary>
        /// &lt;social-account network="Facebook" id&gt;&lt;first-name/&gt;&lt;last-name/&gt;
        /// &lt;likes&gt;&lt;like card-id group-id is-liked is-confirmed/&gt;&lt;/likes&gt;&lt;/social-account&gt;
        /// </summary>
        private void WriteSocialAccount(SocialAccount account)
        {
            Writer.WriteStartElement("social-account");
            Writer.WriteAttribute("network", account.NetworkType);
            Writer.WriteAttribute("id", account.Id);
            Writer.WriteText("first-name", account.FirstName);
            Writer.WriteText("last-name", account.LastName);
            // The nested list is always written, even when the account has no likes.
            Writer.WriteItems("likes", account.Likes, like => WriteLike("like", like));
            Writer.WriteEndElement();
        }

        /// <summary>&lt;name card-id group-id is-liked is-confirmed/&gt;: a like in a social network, or the review on Tripadvisor.</summary>
        private void WriteLike(string name, Like like)
        {
            Writer.WriteStartElement(name);
            Writer.WriteAttribute("card-id", like.CardId);
            // When a like value such as GroupId is null, WriteAttribute leaves that attribute out.
            Writer.WriteAttribute("group-id", like.GroupId);
            Writer.WriteAttribute("is-liked", like.IsLiked);
            Writer.WriteAttribute("is-confirmed", like.IsConfirmed);
            Writer.WriteEndElement();
        }
    }
}
