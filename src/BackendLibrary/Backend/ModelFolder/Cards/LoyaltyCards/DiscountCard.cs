/*
 * Validates a discount card. It spends the card's front validation code and encodes the card id,
 * DiscountPercent and that code into a V4 QR string. It then stores a matching pending in the
 * shared model under Model.Lock, marks the engine as on the validation screen and shows the
 * discount validation screen. Nothing changes while a validation screen is already open, and the
 * offline-too-long message is shown when no code is left.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards
{
    [Serializable]
    [DataContract]
    public class DiscountCard : LoyaltyCard
    {
        /// <summary>
        /// Fixed per card; written into both the QR string and the pending.
        /// </summary>
        [DataMember] public readonly int DiscountPercent;
        public DiscountCard(int id, long version, string previewText, 
            string textToShowOnValidationScreen, int discountPercent, 
            int sectionId, int priority, string imageUrl)
            : base(id, version, previewText, textToShowOnValidationScreen, sectionId, priority, imageUrl)
        {
            DiscountPercent = discountPercent;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine("DiscountCard");
            sb.Append(base.ToString());
            sb.AppendLine(" - discountPercent: " + DiscountPercent);
            sb.AppendLine(" - validationinfosCount: " + ValidationInfoCount());
            return sb.ToString();
        }

        public void Validate()
        {
            LpLogger.LOG_D("Trying to validate : " + this);
            if (Engine.IsOnValidationScreen)
            {
                LpLogger.LOG_E("Validating DiscountCard, but we are already on validation screen");
                return;
            }
            
            ValidationInformation vinfo = GetLastValidationInfo();
            if (vinfo == null)
            {
                LpLogger.LOG_E("Validation code for DiscountCard is null");
                LpBackend.Instance.ShowOfflineTooLongMessage();
                return;
            }

            // Spent before the QR is built; no later step in this method restores it.
            RemoveLastValidationInfo();
            var qrCode = BackendLibrary.Backend.Utils.QRCodeGeneratorV4.GenerateDiscountCardQrcodeString(Id, DiscountPercent, vinfo);
            var pending =
                Pending.CreateDiscountCardPending(Id, DiscountPercent, vinfo,
                    LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow), qrCode);
		    DigitalCodeForCurrentQrCode = null;
            lock (Model.Lock)
            {
                Engine.Instance.Model.Pendings.Add(pending);
            }
			
            Engine.Instance.Analytics.CARD_VALIDATED(this);
		    Engine.ScheduleSaveModelImmediately();
		    LpLogger.LOG_I("Validate DiscountCard with pending: " + pending);
		    AddSpecialLogAboutValidation();
		    Engine.LastPending = pending;
		    // Set after the pending is stored; until it is cleared elsewhere, further calls return
		    // at the check at the top.
		    Engine.IsOnValidationScreen = true;
		    LpBackend.LastObjectId = Id;
            // No sum is shown for a discount card, so the second argument is empty.
            LpBackend.Instance.Frontend.ShowDiscountCardValidationScreen(TextToShowOnValidationScreen, "", qrCode);
        }
    }
}
