/*
 * Builds server-delivered messages of several kinds through static factories. Each factory
 * supplies button labels, button actions and the data its kind needs, such as points, a card id, a
 * phone number or a URL. The extra DataMember fields persist with the message but actions do not,
 * so CreateMessageFromCached rebuilds a restored message through the matching factory and keeps
 * its id and expiry. Button actions reach the frontend through LpBackend and update the engine
 * model.
 */
using System;
using System.Runtime.Serialization;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;
using System.Threading.Tasks;

namespace BackendLibrary.Backend.Utils.Messages
{
    [Serializable]
    [DataContractAttribute]
    public partial class ServerMessage : Message
    {
        [DataMember]
        public readonly int Points;
        [DataMember]
        public readonly int CardId;
        [DataMember]
        public readonly int ClientCouponId;
        [DataMember]
        public readonly string Phone;
        [DataMember]
        public readonly string Url;
        [DataMember]
        public readonly string PointsString;
        [DataMember]
        public readonly FeedbackType FeedbackType;

        /// <summary>
        /// Text-only, points-only and text-with-points messages differ only in logic type and
        /// payload; each has a single OK button with an empty action.
        /// </summary>
        public static ServerMessage CreateTextOnly(string text, long expirationTimestamp, long id = -1)
        {
            return new ServerMessage(MessageLogicType.ServerTextOnly, text, expirationTimestamp, I18N.OK, ()=> { }, null, null, 0, 0, null, null, null, FeedbackType.None, null, id);
        }

        public static ServerMessage CreatePointsOnly(int points, string pointsString, long expirationTimestamp, long id = -1)
        {
            return new ServerMessage(MessageLogicType.ServerPointsOnly, null, expirationTimestamp, I18N.OK, () => { }, null, pointsString, points, 0, null, null, null, FeedbackType.None, null, id);
        }

        public static ServerMessage CreateTextWithPoints(string text, int points, string pointsString, long expirationTimestamp, long id = -1)
        {
            return new ServerMessage(MessageLogicType.ServerTextWithPoints, text, expirationTimestamp, I18N.OK, () => { }, null, pointsString, points, 0, null, null, null, FeedbackType.None, null, id);
        }

        public static ServerMessage CreateOpenUrl(string text, string url, long expirationTimestamp, long id = -1)
        {
            if (!url.StartsWith("http://") && !url.StartsWith("https://"))
            {
                url = url.Insert(0, "http://");
            }
            return new ServerMessage(MessageLogicType.ServerOpenUrl, text, expirationTimestamp, I18N.GO, () =>
            {
                LpBackend.Instance.Frontend.OpenUrl(url, false);
            }, () =>
            {
                //cancel button
            }, null, 0, 0, null, url, I18N.CANCEL, FeedbackType.None, null, id);
        }

        /// <summary>
        /// The call action dials the stored phone through the frontend, and the cancel action is
        /// empty.
        /// </summary>
        public static ServerMessage CreateMakeCall(string text, string phone, long expirationTimestamp, long id = -1)
        {
            return new ServerMessage(MessageLogicType.ServerMakeCall, text, expirationTimestamp, I18N.CALL, () =>
            {
                LpBackend.Instance.Frontend.MakeCall(phone);
            }, () =>
            {
            }, null, 0, 0, phone, null, I18N.CANCEL, FeedbackType.None, null, id);
        }
        /// <summary>
        /// The method has no await, so the returned task is already complete and
        /// CreateMessageFromCached can read .Result without waiting. The more-info action logs a
        /// card-open event and opens the card.
        /// </summary>
        public static async Task<ServerMessage> CreateTextWithCard(string text, int cardId, long expirationTimestamp, long id = -1)
        {
            return new ServerMessage(MessageLogicType.ServerTextWithCard, text, expirationTimestamp, I18N.MORE_INFO, () =>
            {
                LpBackend.Instance.Analytics.GoogleAnalytics.OPEN_CARD_FROM_PUSH_NOTIFICATION(cardId);
                LpBackend.Instance.OnClickedCardOnMainScreen(cardId);

            }, () =>{
                //cancel button
            }, null, 0, cardId, null, null, I18N.CLOSE, FeedbackType.None, null, id);
        }
        /// <summary>
        /// Both buttons clear the model's feedback request and return to the main screen. The
        /// not-now action also reports the postponement, passing zero and the coupon id, and saves
        /// at once.
        /// </summary>
        public static ServerMessage CreateFeedbackForm(FeedbackType type, string text, long expirationTimestamp, int ccid, long id = -1)
        {
            var message = new ServerMessage(MessageLogicType.LeaveFeedbackAfterBonusCardValidation, text, expirationTimestamp, I18N.RATE, () =>
            {
            }, () =>
            {
                Engine.Instance.Model.NeedToAskFeedbackAfterBonuscardValidation = false;
                Engine.ScheduleSaveModelImmediately();
                LpBackend.Instance.OnClickedLateButtonOnFeedbackMessage(0, ccid, type, text);
                LpBackend.Instance.Frontend.ShowMainScreen();
                
            }, null, 0, 0, null, null, I18N.NOT_NOW, type, I18N.YOU_CAN_LEAVE_COMMENT_HERE, id, ccid);
            // The submit action is assigned after construction because it reads the star rating
            // and typed answer from message.FrontendMessage, and a lambda cannot use message
            // inside its own initializer. It expects the frontend view to implement
            // IMessageWithStarsAndTextField.
            message.PositiveButtonCallback = () =>
            {
                Engine.Instance.Model.NeedToAskFeedbackAfterBonuscardValidation = false;
                var feedback = (message.FrontendMessage as IMessageWithStarsAndTextField).GetTextFieldAnswer();
                var rate = (message.FrontendMessage as IMessageWithStarsAndTextField).GetRatingNumber();
                LpBackend.Instance.OnClickedSubmitButtonOnFeedbackMessagebox(feedback, rate, message.FeedbackType, ccid);
                LpBackend.Instance.Frontend.ShowMainScreen();
                Engine.ScheduleSaveModelImmediately();
            };;
            return message;
        }

        /// <summary>
        /// Deserialized messages lack actions and button texts, so each known kind is rebuilt from
        /// its stored fields with the same id and expiry. Any other kind is returned unchanged.
        /// </summary>
        public static ServerMessage CreateMessageFromCached(ServerMessage message)
        {
            switch (message.LogicType)
            {
                case MessageLogicType.ServerPointsOnly:
                    return CreatePointsOnly(message.Points, message.PointsString, message.ExpirationTimestamp, message.Id);
                case MessageLogicType.ServerTextOnly:
                    return CreateTextOnly(message.Text, message.ExpirationTimestamp, message.Id);
                case MessageLogicType.ServerTextWithPoints:
                    return CreateTextWithPoints(message.Text, message.Points, message.PointsString, message.ExpirationTimestamp, message.Id);
                case MessageLogicType.ServerTextWithCard:
                    return CreateTextWithCard(message.Text, message.CardId, message.ExpirationTimestamp, message.Id).Result;
                case MessageLogicType.ServerMakeCall:
                    return CreateMakeCall(message.Text, message.Phone, message.ExpirationTimestamp, message.Id);
                case MessageLogicType.ServerOpenUrl:
                    return CreateOpenUrl(message.Text, message.Url, message.ExpirationTimestamp, message.Id);
                case MessageLogicType.LeaveFeedbackAfterBonusCardValidation:
                    return CreateFeedbackForm(message.FeedbackType, message.Text, message.ExpirationTimestamp, message.ClientCouponId, message.Id);
            }
            return message;
        }
    }
}
