/*
 * Loyalty card paid for with points. Amounts are in currency units times Multiplier; PointsToSpend
 * rounds up to whole points, and the limits come from PurchaseMax and the current point balance.
 * Validate takes one stored validation info, builds a QR code string and a pending record, deducts
 * the points under Model.Lock, saves the model and opens the validation screen.
 */
using System;
using System.Runtime.Serialization;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards
{
    [Serializable]
    [DataContract]
    public class PayWithPointsCard : LoyaltyCard
    {
        [DataMember] public readonly int PurchaseMin;
        [DataMember] public readonly int PurchaseMax;
        [DataMember] public readonly int Multiplier;
        [DataMember] public readonly string SumEnterText;

        public PayWithPointsCard(int id, long version, string previewText, string textToShowOnValidationScreen,
            int purchaseMin, int purchaseMax, int multiplier, string sumEnterText, int sectionId, int priority, string imageUrl)
            : base(id, version, previewText, textToShowOnValidationScreen, sectionId, priority, imageUrl)
        {
            PurchaseMin = purchaseMin;
            PurchaseMax = purchaseMax;
            Multiplier = multiplier;
            SumEnterText = sumEnterText;
        }

        /// <summary>
        /// One point pays one currency unit; amounts are in currency units * Multiplier.
        /// </summary>
        public int PointsToSpend(int amount)
        {
            // Ceiling division, and Multiplier must be nonzero. With Multiplier 100, an amount of
            // 250 gives (250 + 99) / 100 = 3 points, and 300 also gives 3.
            return (amount + Multiplier - 1) / Multiplier;
        }

        public int AmountLimit
        {
            // The point balance in scaled units; 12 points with Multiplier 100 give 1200.
            get { return Engine.Instance.Model.GetPointsAmount() * Multiplier; }
        }

        public string PriceInCurrencyLimit
        {
            // The smaller of PurchaseMax and AmountLimit, passed with Multiplier to
            // PurchaseAmount.IncreaseCurrencyRanc.
            get { return PurchaseAmount.IncreaseCurrencyRanc(Math.Min(PurchaseMax, AmountLimit), Multiplier); }
        }

        public void Validate(PurchaseAmount amount)
        {
            LpLogger.LOG_D("Trying to validate (with amount " + amount + ") : " + this);
            // Returns early if a validation screen is already open, so a repeated call does not
            // use up another validation info.
            if (Engine.IsOnValidationScreen)
            {
                LpLogger.LOG_E("Validating PayWithPointsCard, but we are already on validation screen");
                return;
            }

            ValidationInformation vinfo;
            // Getting and removing the validation info inside one lock stops two calls from taking
            // the same one. When none is left, the offline-too-long message is shown and nothing
            // is spent.
            lock (Model.Lock)
            {
                vinfo = GetLastValidationInfo();
                if (vinfo == null)
                {
                    LpLogger.LOG_E("Validation code for PayWithPointsCard is null");
                    LpBackend.Instance.ShowOfflineTooLongMessage();
                    return;
                }

                RemoveLastValidationInfo();
            }
            int pointsSpent = PointsToSpend(amount.Amount);
            var qrCode = BackendLibrary.Backend.Utils.QRCodeGeneratorV4.GenerateBonusCardQrcodeString(Id, amount.Amount, Multiplier, vinfo);
            var pending = Pending.CreatePayWithPointsCardPending(Id, amount.Amount, Multiplier, vinfo,
                LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow), qrCode, pointsSpent);
            DigitalCodeForCurrentQrCode = null;
            // The pending record is added and the points are deducted inside the same lock, so the
            // model never holds one without the other.
            lock (Model.Lock)
            {
                Engine.Instance.Model.Pendings.Add(pending);
                Engine.Instance.Model.SetPointsAmount(Engine.Instance.Model.GetPointsAmount() - pointsSpent);
            }

            Engine.Instance.Analytics.CARD_VALIDATED(this);
            Engine.ScheduleSaveModelImmediately();
            LpLogger.LOG_I("Validate PayWithPointsCard with amount " + amount + " and pending: " + pending);
            AddSpecialLogAboutValidation();
            // These flags are set before the screen opens; IsOnValidationScreen is the flag the
            // guard at the top of this method checks.
            Engine.LastPending = pending;
            Engine.IsOnValidationScreen = true;
            LpBackend.LastObjectId = Id;
            LpBackend.Instance.Frontend.ShowPayWithPointsCardValidationScreen(this, TextToShowOnValidationScreen, qrCode);
        }
    }
}
