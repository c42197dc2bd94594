/*
 * Private constructor of ServerMessage. It passes the common dialog fields to the base class and
 * keeps the server-specific ones. It then derives the visual type from the logic type and builds
 * the frontend view at once through ApplicationMessage.CreateFrontendMessage.
 */
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.Utils.Messages
{
    public partial class ServerMessage
    {
        private ServerMessage(MessageLogicType logicType, string text, long expirationTimestamp, string positiveButtonText,
            PositiveButtonClick positiveButtonCallback, NegativeButtonClick negativeButtonCallback, string pointsString, int points,
            int cardId, string phone, string url, string negativeButtonText, FeedbackType feedbackType, string watermarkText, long id,
            int clientCouponId = 0)
            : base(text, positiveButtonText, negativeButtonText, positiveButtonCallback, negativeButtonCallback, logicType,
                expirationTimestamp, watermarkText, id)
        {
            PointsString = pointsString;
            Points = points;
            CardId = cardId;
            Phone = phone;
            Url = url;
            FeedbackType = feedbackType;
            ClientCouponId = clientCouponId;
            // VisualType must be set before the view is built, because CreateFrontendMessage
            // dispatches on it. Both points logic types map to BadgePoints, the feedback form maps
            // to stars with a text field, and any other logic type maps to plain text.
            VisualType = logicType == MessageLogicType.ServerPointsOnly || logicType == MessageLogicType.ServerTextWithPoints
                ? MessageVisualType.BadgePoints
                : logicType == MessageLogicType.LeaveFeedbackAfterBonusCardValidation
                    ? MessageVisualType.MessageWithStarsAndTextField
                    : MessageVisualType.PlainTextMessage;
            FrontendMessage = ApplicationMessage.CreateFrontendMessage(this);
        }
    }
}
