/*
 * Record of one card use, tagged by PendingType, with the card id, amounts, validation
 * information, a use timestamp and a QR code. Instances come only from the four static factories,
 * and each factory sets the fields that matter for its kind and passes zero for the rest. Discount
 * is the one value still settable after creation.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using BackendLibrary.Backend.ModelFolder.Cards;

namespace BackendLibrary.Backend.ModelFolder
{
    [Serializable]
    [DataContract]
    public class Pending
    {
        [DataMember]
        public readonly PendingType PendingType;

        [DataMember]
        public readonly int CardId;

        [DataMember]
        public readonly int Amount;

        [DataMember]
        public readonly int Multiplier;

        [DataMember]
        public readonly int PointsSpent;

        [DataMember]
        public int Discount { get; set; }

        [DataMember]
        public readonly ValidationInformation ValidationInfo;

        [DataMember]
        public readonly long UseTimestamp;

        [DataMember]
        public readonly string QRCode;

        /// <summary>
        /// Discount card: only the discount is carried; amount, multiplier and points spent are
        /// zero.
        /// </summary>
        public static Pending CreateDiscountCardPending(int cardId, int discount, ValidationInformation validationInformation, long timestamp, String qrCode)
        {
            // The enum is written with its namespace so it is not confused with the PendingType
            // field of this class.
            return new Pending(Backend.ModelFolder.PendingType.DiscountCard, cardId, 0, 0, discount, validationInformation, timestamp, qrCode, 0);
        }

        /// <summary>
        /// Bonus card: amount and multiplier are kept, while discount and points spent are zero.
        /// </summary>
        public static Pending CreateBonusCardPending(int cardId, int amount, int multiplier, ValidationInformation validationInformation, long timestamp, String qrCode)
        {
            return new Pending(Backend.ModelFolder.PendingType.BonusCard, cardId, amount, multiplier, 0, validationInformation, timestamp, qrCode, 0);
        }

        /// <summary>
        /// Pay-with-points card: like a bonus card, plus the number of points spent.
        /// </summary>
        public static Pending CreatePayWithPointsCardPending(int cardId, int amount, int multiplier, ValidationInformation validationInformation, long timestamp, String qrCode, int pointsSpent)
        {
            return new Pending(Backend.ModelFolder.PendingType.PayWithPointsCard, cardId, amount, multiplier, 0, validationInformation, timestamp, qrCode, pointsSpent);
        }

        /// <summary>
        /// Present: none of the numeric fields apply, so all are zero.
        /// </summary>
        public static Pending CreatePresentPending(int cardId, ValidationInformation validationInformation, long timestamp, String qrCode)
        {
            return new Pending(Backend.ModelFolder.PendingType.Present, cardId, 0, 0, 0, validationInformation, timestamp, qrCode, 0);
        }

        /// <summary>
        /// Private, so the factories above are the only way to build an instance; the argument
        /// order differs from the field order, with pointsSpent last.
        /// </summary>
        private Pending(PendingType pendingType, int cardId, int amount, int multiplier, int discount, ValidationInformation validationInfo, long useTimestamp, String qrCode, int pointsSpent)
        {
            PendingType = pendingType;
            CardId = cardId;
            Amount = amount;
            Multiplier = multiplier;
            Discount = discount;
            ValidationInfo = validationInfo;
            UseTimestamp = useTimestamp;
            QRCode = qrCode;
            PointsSpent = pointsSpent;
        }

        /// <summary>
        /// Multi-line dump that leaves out Discount and QRCode and reads
        /// ValidationInfo.ClientCouponId, so ValidationInfo must not be null here.
        /// </summary>
        public override string ToString()
        {
            var stb = new StringBuilder();
            stb.AppendLine("Pending");
            stb.AppendLine(" - pendingType: " + PendingType);
            stb.AppendLine(" - CardId: " + CardId);
            stb.AppendLine(" - amount: " + Amount);
            stb.AppendLine(" - multiplier: " + Multiplier);
            stb.AppendLine(" - UseTimestamp: " + UseTimestamp);
            stb.AppendLine(" - pointsSpent: " + PointsSpent);
            stb.AppendLine(" - clientCouponId: " + ValidationInfo.ClientCouponId);
            return stb.ToString();
        }
    }
}
