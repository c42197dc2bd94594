/*
 * Turns a bonus card into a validation: each call spends one stored validation code from the card,
 * builds a QR string from it, records a pending entry in the shared model and opens the bonus card
 * validation screen. Validate encodes the entered purchase amount with the V4 generator.
 * TeaspoonValidate bundles the pendings queued in PendingsToValidateWithBonuscard, plus this
 * card's own entry with amount 0, into one V5 code. Both return early while
 * Engine.IsOnValidationScreen is set or when no code is left. Both add to Pendings under
 * Model.Lock.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;

namespace BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards
{
    [Serializable]
    [DataContract]
    public class BonusCard : LoyaltyCard
    {
        /// <summary>
        /// Inclusive bounds checked by IsCorrectBonusCardSum, compared directly with
        /// PurchaseAmount.Amount, so they are in the same scaled units.
        /// </summary>
        [DataMember] public readonly int PurchaseMin;
        [DataMember] public readonly int PurchaseMax;
        /// <summary>
        /// Written into every QR code and pending this card creates.
        /// </summary>
        [DataMember] public readonly int Multiplier;
        public BonusCard(int id, long version, string previewText, string textToShowOnValidationScreen,
            int purchaseMin, int purchaseMax, int multiplier, int sectionId, int priority, string imageUrl)
            : base(id, version, previewText, textToShowOnValidationScreen, sectionId, priority, imageUrl)
        {
            PurchaseMin = purchaseMin;
            PurchaseMax = purchaseMax;
            Multiplier = multiplier;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine("BonusCard");
            sb.Append(base.ToString());
            sb.AppendLine(" - purchaseMin: " + PurchaseMin);
            sb.AppendLine(" - purchaseMax: " + PurchaseMax);
            sb.AppendLine(" - multiplier: " + Multiplier);
            sb.AppendLine(" - validationinfosCount: " + ValidationInfoCount());
            return sb.ToString();
        }

        /// <summary>
        /// Both bounds are inclusive: with PurchaseMin 100 and PurchaseMax 500, amounts 100 and 500
        /// pass and 501 fails. Validate does not call this itself.
        /// </summary>
        public bool IsCorrectBonusCardSum(PurchaseAmount amount)
        {
            return amount.Amount >= PurchaseMin && amount.Amount <= PurchaseMax;
        }

        public void Validate(PurchaseAmount amount)
        {
            LpLogger.LOG_D("Trying to validate (with amount " + amount + ") : " + this);
            if (Engine.IsOnValidationScreen)
            {
                LpLogger.LOG_E("Validating BonusCard, but we are already on validation screen");
                return;
            }

            ValidationInformation vinfo;
            // Reading and removing the front code inside one lock means callers that also take
            // Model.Lock cannot both be handed the same code.
            lock (Model.Lock)
            {
                vinfo = GetLastValidationInfo();
                if (vinfo == null)
                {
                    LpLogger.LOG_E("Validation code for BonusCard is null");
                    LpBackend.Instance.ShowOfflineTooLongMessage();
                    return;
                }
                
                // The code is spent before the QR is built, and nothing later in this method puts
                // it back, unlike TeaspoonValidate.
                RemoveLastValidationInfo();
            }
            var qrCode = BackendLibrary.Backend.Utils.QRCodeGeneratorV4.GenerateBonusCardQrcodeString(Id, amount.Amount, Multiplier, vinfo);
            var pending =
                Pending.CreateBonusCardPending(Id, amount.Amount, Multiplier, vinfo,
                    LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow), qrCode);
			// Clears any digital code left over from an earlier QR on this card.
			DigitalCodeForCurrentQrCode = null;
            lock (Model.Lock)
            {
                Engine.Instance.Model.Pendings.Add(pending);
            }
			
            Engine.Instance.Analytics.CARD_VALIDATED(this);
            // Requested only after both the code removal and the new pending are in the model.
            Engine.ScheduleSaveModelImmediately();
            LpLogger.LOG_I("Validate BonusCard with amount " + amount + " and pending: " + pending);
            AddSpecialLogAboutValidation();
            Engine.LastPending = pending;
            // Set only after the pending exists; from here on any further Validate or
            // TeaspoonValidate call returns at the check at the top until other code clears the
            // flag.
            Engine.IsOnValidationScreen = true;
			Engine.Instance.Model.BonusCardValidationScreenShownTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow);
            // Example: with Amount 12345 and Multiplier 100 the amount prints as 123.45, followed
            // by the currency string.
            string sumStr = amount + LpBackend.Instance.CurrencyString;
 						LpBackend.LastObjectId = Id;
			// When the no-sum-enter-on-bc feature is active, an empty string replaces the sum. The
			// label is the localized amount text cut at its first colon with the colon added back,
			// so text such as "Amount: x" becomes "Amount:".
			LpBackend.Instance.Frontend.ShowBonusCardValidationScreen(TextToShowOnValidationScreen, LpBackend.Instance.IsFeatureActive("no-sum-enter-on-bc") ? "" : sumStr, qrCode, I18N.VALIDATION_SCREEN_AMOUNT("").Split(':')[0]+":");
            // The hint popup appears only when the digital code button is not going to be shown.
            if (!LpBackend.Instance.NeedToShowDigitalQrCodeButtonOnLoyaltyCardScreen())
            {
                LpBackend.Instance.Frontend.ShowPopup(I18N.BC_VALIDATION_HINT);
            }
            Engine.Instance.Model.CurrentFeedbackMessage = null;
        }

        // Эта плохая страшная функция для бонусок потому, что без нее не выходит сделать возможным оставлять кэш 5 дней при обновлениях
		public void TeaspoonValidate()
		{
			LpLogger.LOG_D("Trying to validate (teaspoon) : " + this);
			if(Engine.IsOnValidationScreen)
			{
				LpLogger.LOG_E("Validating BonusCard, but we are already on validation screen");
				return;
			}

			// Takes the front code, the same one Validate would use, so both paths draw from one
			// list.
			ValidationInformation vinfo = GetLastValidationInfo();
			if(vinfo==null)
			{
				LpLogger.LOG_E("Validation code for BonusCard is null");
				LpBackend.Instance.ShowOfflineTooLongMessage();
				return;
			}
			// Set here, before the QR is built and earlier than in Validate, and reset below if
			// generation yields nothing.
			Engine.IsOnValidationScreen = true;

			RemoveLastValidationInfo();

			// This card's own entry has amount 0 and an empty QR and joins whatever pendings were
			// already queued for the bonus card.
			Engine.Instance.Model.PendingsToValidateWithBonuscard.Add(
				Pending.CreateBonusCardPending(Id, 0, Multiplier, vinfo,
					LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow),""));
			// Queued pendings whose card is no longer in the model are dropped before counting and
			// encoding.
			Engine.Instance.Model.PendingsToValidateWithBonuscard.RemoveAll((pend) => Engine.Instance.Model.GetCard(pend.CardId) == null);
			// Example: with two queued simple-card pendings plus this card's entry the list holds
			// 3, so the value is 2.
			Engine.TeaspoonSimpleCardsCountToValidateWithBonusCard = Engine.Instance.Model.PendingsToValidateWithBonuscard.Count - 1;
			var qrCode = BackendLibrary.Backend.Utils.QRCodeGeneratorV5.GenerateQrCode(Engine.Instance.Model.PendingsToValidateWithBonuscard, Multiplier, LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow));
			// On a blank QR the spent code goes back to the front of the list, so the next call
			// uses it again, and the flag is cleared. The queued list, including this card's
			// zero-amount entry, stays as it is.
			if(string.IsNullOrWhiteSpace(qrCode))
			{
			    AddValidationInfo(vinfo);
			    Engine.IsOnValidationScreen = false;
			    return;
			}
			// The final pending reuses the same spent code but carries the V5 QR built from the
			// whole list.
			var pending =
				Pending.CreateBonusCardPending(Id, 0, Multiplier, vinfo,
					LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow), qrCode);
		    DigitalCodeForCurrentQrCode = null;
            lock (Model.Lock)
            {
                // The queue is emptied inside the same lock that records the combined pending.
                Engine.Instance.Model.PendingsToValidateWithBonuscard.Clear();
                Engine.Instance.Model.Pendings.Add(pending);
            }
			
            Engine.Instance.Analytics.CARD_VALIDATED(this);
		    Engine.ScheduleSaveModelImmediately();
		    LpLogger.LOG_I("Validate BonusCard with pending: " + pending);
		    AddSpecialLogAboutValidation();
		    Engine.LastPending = pending;
		    LpBackend.LastObjectId = Id;
			Engine.Instance.Model.BonusCardValidationScreenShownTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow);
			// The sum argument is always empty here, matching the amount 0 this path records.
			LpBackend.Instance.Frontend.ShowBonusCardValidationScreen(TextToShowOnValidationScreen, "", qrCode, I18N.VALIDATION_SCREEN_AMOUNT("").Split(':')[0]+":");
            if (!LpBackend.Instance.NeedToShowDigitalQrCodeButtonOnLoyaltyCardScreen())
            {
                LpBackend.Instance.Frontend.ShowPopup(I18N.BC_VALIDATION_HINT);
            }
		}
	}
}
