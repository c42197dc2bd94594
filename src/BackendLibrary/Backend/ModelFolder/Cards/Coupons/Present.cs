/*
 * A coupon whose price is stored only in encrypted form and taken from the user's points when it
 * is used. CanUseNow combines four checks: the start-present flag, whether validation data exists,
 * a countdown to a begin timestamp and a custom blocking reason. GetIntervalForUsingValue renders
 * that countdown. Validate and TeaspoonValidate share one path. Each refuses to run while a
 * validation screen is open, records a Pending and takes the price from the points unless a
 * feature is active. Each then optionally hides the card and drops its validation data, and
 * finally saves and syncs. Validate then opens the validation screen with a QR string.
 * TeaspoonValidate queues the pending for bonus card validation and calls the exit handler itself.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.Utils;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;

namespace BackendLibrary.Backend.ModelFolder.Cards.Coupons
{
    [System.Serializable]
    [DataContract]
    public class Present : Coupon
    {
        /// <summary>
        /// When this is not blank, Validate uses it in place of the generated QR string and hands
        /// it to the validation screen.
        /// </summary>
        [DataMember]
        public string DigitalValidationQrCodeString;
        [DataMember]
        public ValidationInformation ValidationInfo { get; set; }
        public const long INFINITY_EXPIRATION_TIME = 0;

        [DataMember]
        public readonly long ExpirationTimestamp;
        /// <summary>
        /// Any non-blank text makes CanUseNow return false.
        /// </summary>
        [DataMember]
        public string PresentUseConditionUnableCustomReason { get; set; }
        /// <summary>
        /// Milliseconds on the scale of LpDateTime.DateTimeTotalMillis. While server time is before
        /// this value, the present cannot be used and a countdown is shown. A value of zero or less
        /// turns the check off.
        /// </summary>
        [DataMember]
        public long PresentUseConditionEnableIntervalBeginTimestamp { get; set; }        
        [DataMember]
        public bool MoveToHiddenAfterUse { get; set;  }        
        /// <summary>
        /// Holds the price only in the form produced by Crypto.LpEncryptInt. Use GetPrice and
        /// SetPrice rather than reading or writing it directly.
        /// </summary>
        [DataMember]
        public string SecurePrice { get; set; }        
        [DataMember]
        public string CustomTextPrice { get; set; }
        [DataMember]
        public string DigitalValidationCode { get; set; }        
        [DataMember]
        public bool ShowTimerOnValidationScreen { get; set; }        
        [DataMember]
        public bool PriceVisible { get; set; }

        /// <summary>
        /// Decrypts on every call, so each read of the price for display, deduction or logging does
        /// one decryption.
        /// </summary>
        public int GetPrice()
        {
            return Crypto.LpDecryptInt(SecurePrice);
        }

        public void SetPrice(int value)
        {
            SecurePrice = Crypto.LpEncryptInt(value);
        }

        public Present(int id, long version, string previewText, string shortDescription, string offerDetails, int
            priority, ValidationInformation validationInfo, int price, int sectionId, long expirationTimestamp, bool
            moveToHiddenAfterUse, string customTextPrice, string digitalValidationCode, string digitalValidationQrCodeString, 
            string imageUrl, bool showTimerOnValidationScreen, bool priceVisible = true)
            : base(id, version, previewText, shortDescription, offerDetails, priority, sectionId, imageUrl)
        {
            ValidationInfo = validationInfo;
            SetPrice(price);
            ExpirationTimestamp = expirationTimestamp;
            DigitalValidationQrCodeString = digitalValidationQrCodeString;
            MoveToHiddenAfterUse = moveToHiddenAfterUse;
            CustomTextPrice = customTextPrice;
            DigitalValidationCode = digitalValidationCode;
            ShowTimerOnValidationScreen = showTimerOnValidationScreen;
            PriceVisible = priceVisible;
        }
        /// <summary>
        /// There are three cases. If the price is hidden, the result is an empty text with no coin.
        /// If there is no custom text, the result is the decrypted price with a coin, so 150
        /// becomes "150". Otherwise the custom text is returned with no coin.
        /// </summary>
        public string GetPriceTextToShow(out bool needToShowCoin)
        {
            if (!PriceVisible)
            {
                needToShowCoin = false;
                return "";
            }
            
            if (string.IsNullOrEmpty(CustomTextPrice))
            {
                needToShowCoin = true;
				return GetPrice().ToString();
            }
            
            needToShowCoin = false;
            return CustomTextPrice;
        }

        /// <summary>
        /// Returns true only for the short form of an available interval period, with calendarLabel
        /// built from the interval end. Every other case, including the long form, returns false
        /// with an empty label.
        /// </summary>
        public bool NeedToShowActualPeriodLabel(bool isShortForm, out string calendarLabel)
        {
            calendarLabel = "";
            
            if (ActualPeriod == null)
            {
                return false;
            }
            
            if (ActualPeriod.PeriodType == PeriodType.Interval)
            {
                // The as cast relies on every Interval period being a PeriodInterval object.
                PeriodInterval periodInterval = ActualPeriod as PeriodInterval;
                
                if (periodInterval.IsIntervalAvailablePresent())
                {
                    
                    // EndTimestamp is read as milliseconds after LpDateTime.DefaultDateTime. For
                    // example, 86,400,000 gives one day after it.
                    DateTime endDateTime = LpDateTime.DefaultDateTime;
                    endDateTime = endDateTime.AddMilliseconds(periodInterval.EndTimestamp);

                    if (isShortForm)
                    {
                        // The dd.MM pattern keeps only the day and the month, so 5 March becomes
                        // 05.03.
                        calendarLabel = I18N.ACTUAL_PERIOD_TO(endDateTime.ToString("dd.MM"));                        
                        return true;
                    }         

                }

            }

            return false;
        }

        /// <summary>
        /// Afterwards CanUseNow returns false, and both validation methods stop at their null
        /// check. An empty DigitalValidationCode stays empty and any other value becomes "0". So
        /// checks on whether the code is empty give the same answer before and after.
        /// </summary>
        public void DropValidationInfo()
        {
            ValidationInfo = null;
            if (!string.IsNullOrEmpty(DigitalValidationCode))
            {
                DigitalValidationCode = "0";
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Present");
            sb.Append(base.ToString());
            sb.AppendLine(" - price: " + GetPrice());
            sb.AppendLine(" - expirationTimestamp: " + ExpirationTimestamp);
            return sb.ToString();
        }

        /// <summary>
        /// With remoteValidation set to true, the use is recorded, saved and synced, but no
        /// validation screen opens.
        /// </summary>
        public void Validate(bool remoteValidation)
        {
            LpLogger.LOG_D("Trying to validate (remoteValidation = " + remoteValidation + ") : " + this);
            
            if (Engine.IsOnValidationScreen)
            {
                LpLogger.LOG_E("Validating Present, but we are already on validation screen");
                return;
            }
            
            // Both values are read before the lock because DropValidationInfo may clear them
            // inside it. digitalCode keeps the original code for the screen.
            ValidationInformation validationInformation = ValidationInfo;
            string digitalCode = DigitalValidationCode;

            // Without validation data, nothing is recorded and no points are taken. The user is
            // sent back to the main screen with the offline message.
            if (validationInformation == null)
            {
                LpLogger.LOG_E("validation information for Present " + Id + " is null");
                LpBackend.Instance.Frontend.ShowMainScreen();
                LpBackend.Instance.ShowOfflineTooLongMessage();
                return;
            }
            
            string qrCodeString = "";

			 // The QR string is chosen in three ways. With no digital code, a string is generated.
			 // A non-blank DigitalValidationQrCodeString always replaces it. A digital code with
			 // no custom string leaves it empty.
			 if (string.IsNullOrEmpty(DigitalValidationCode))
                qrCodeString = QRCodeGeneratorV4.GeneratePresentCardQrcodeString(Id, validationInformation);

            if (!string.IsNullOrWhiteSpace(DigitalValidationQrCodeString))
            {
                qrCodeString = DigitalValidationQrCodeString;
            }

			// The pending is stamped with server UTC time in milliseconds, not with device time.
			Pending pending = Pending.CreatePresentPending(Id, validationInformation, LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow), qrCodeString);
            // The pending list, the points, the card's placement and the save schedule change
            // together under Model.Lock. Other code that takes the same lock sees them as one
            // step.
            lock (Model.Lock)
            {
                Engine.Instance.Model.Pendings.Add(pending);
                
                if (!Engine.Instance.Model.IsFeatureActive("validate-present-without-removing-points"))
                {
                    // Example: 500 points and a price of 150 leave 350. With the feature on, the
                    // pending is still recorded but the points stay unchanged.
                    Engine.Instance.Model.SetPointsAmount(Engine.Instance.Model.GetPointsAmount() - GetPrice());
                }
                
                if (MoveToHiddenAfterUse)
                {
                    // This is checked before the card is moved. Once the card is in the hidden
                    // list, IsCardFromMenu returns false.
                    if (IsCardFromMenu())
                    {                       
                        Engine.Instance.Model.Menu.HideMenuItem(Id);
                    }
                    else
                    {
                        Engine.Instance.Model.MoveCardFromShownToHidden(this);
                        Engine.Instance.Model.SortSections();
                    }
                    
                    // Dropping the validation data after hiding stops the same present from being
                    // validated again.
                    DropValidationInfo();
                }

				Engine.Instance.Analytics.CARD_VALIDATED(this);
                Engine.ScheduleSaveModelImmediately();
            }

            LpLogger.LOG_I("Validate Present " + Id + " with pending: " + pending);          
			AddSpecialLogAboutValidation();

            LpBackend.Instance.Frontend.UpdateMainScreen();
            Engine.ScheduleSyncImmediately();

            if (remoteValidation)
            {
                return;
            }
            
            // From this point, both validation methods refuse to run until IsOnValidationScreen is
            // reset.
            Engine.IsOnValidationScreen = true;            
            HintsCenter.NeedToShowExitValidationHint = true;
            LpBackend.LastObjectId = Id;            
            // The flag is true in the cases where qrCodeString was set above. digitalCode is the
            // value read before DropValidationInfo could replace it with "0".
            LpBackend.Instance.Frontend.ShowPresentValidationScreen(this, PreviewText, qrCodeString, !string.IsNullOrWhiteSpace(DigitalValidationQrCodeString) || string.IsNullOrWhiteSpace(DigitalValidationCode) , digitalCode);
            // DropValidationInfo does not change whether the code is empty, so the hint appears
            // only for presents that have no digital code.
            if (string.IsNullOrEmpty(DigitalValidationCode))
                LpBackend.Instance.Frontend.ShowPopup(I18N.PRESENT_VALIDATION_HINT);
        }

        /// <summary>
        /// Runs the same recording steps as Validate but with an empty QR string and no screen. The
        /// pending is also added to PendingsToValidateWithBonuscard. The method ends by calling
        /// OnExitFromPresentValidationScreen itself.
        /// </summary>
        public void TeaspoonValidate()
        { 
            LpLogger.LOG_D("Trying to validate (teaspoon) : " + this);
            
            if (Engine.IsOnValidationScreen)
            {
                LpLogger.LOG_E("Validating Present, but we are already on validation screen");
                return;
            }
            ValidationInformation validationInformation = ValidationInfo;

            if (validationInformation == null)
            {
                LpLogger.LOG_E("validation information for Present " + Id + " is null");
                LpBackend.Instance.Frontend.ShowMainScreen();
                LpBackend.Instance.ShowOfflineTooLongMessage();
                return;
            }

			string qrCodeString = "";

			Pending pending = Pending.CreatePresentPending(Id, validationInformation, LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow), qrCodeString);
            lock (Model.Lock)
            {
                Engine.Instance.Model.Pendings.Add(pending);
                if (!Engine.Instance.Model.IsFeatureActive("validate-present-without-removing-points"))
                {
                	Engine.Instance.Model.SetPointsAmount(Engine.Instance.Model.GetPointsAmount() - GetPrice());
                }
                
                if (MoveToHiddenAfterUse)
                {
                    // Dropping first is harmless here because IsCardFromMenu does not read
                    // ValidationInfo.
                    DropValidationInfo();
                    if (IsCardFromMenu())
                        Engine.Instance.Model.Menu.HideMenuItem(Id);
                    else
                        Engine.Instance.Model.MoveCardFromShownToHidden(this);
                }
                
    			// The same Pending object is held in both lists.
    			Engine.Instance.Model.PendingsToValidateWithBonuscard.Add(pending);
            }
            
            Engine.Instance.Analytics.CARD_VALIDATED(this);
            Engine.ScheduleSaveModelImmediately();
            
            LpLogger.LOG_I("Validate Present (teaspoon) " + Id + " with pending: " + pending);
            AddSpecialLogAboutValidation();

            Engine.ScheduleSyncImmediately();

            // Sections are resorted on every teaspoon validation. Validate resorts only after
            // moving a card to hidden.
            Engine.Instance.Model.SortSections();
            LpBackend.Instance.Frontend.UpdateMainScreen();

            // The exit hint is requested only while the model says the user has not validated a
            // present before.
            if (!Engine.Instance.Model.UserValidatedPresent)
            {
                HintsCenter.NeedToShowExitValidationHint = true;
            }

            LpBackend.Instance.OnExitFromPresentValidationScreen(Id, true);
        }

        /// <summary>
        /// A present found among the shown or hidden cards is never a menu card. Otherwise it
        /// counts as one only when the menu has an item with this Id of type ShowCouponCard or
        /// Offer. With no menu, it returns false.
        /// </summary>
        public bool IsCardFromMenu()
        {          
            Card card = Engine.Instance.Model.GetCardFromShown(Id);
            Card hiddenCard = Engine.Instance.Model.GetCardFromHidden(Id);
            if (card != null || hiddenCard != null)
            {
                return false;
            }
            
            if (Engine.Instance.Model.Menu == null)
            {
                return false;
            }
            
            MenuCard menuCard = Engine.Instance.Model.Menu.FindMenuItemById(Id);
            if (menuCard != null)
            {
                if (menuCard.MenuCardType == MenuCardType.ShowCouponCard 
                    || menuCard.MenuCardType == MenuCardType.Offer)
                {
                    return true;
                }
            }
            
            return false;
        }

        public bool IsCardForPoints()
        {
            // When PartnerId is anything other than 1579, every present counts as for points. For
            // that partner, only a price above zero does.
            if (Engine.Instance.PersistenceFields.PartnerId != 1579)
            {
                return true;
            }
            return GetPrice() > 0;
        }

        /// <summary>
        /// Checks if the custom reason should be shown or hidden
        /// </summary>
        public bool NeedToShowUnableUseCustomReason()
        {
            return !string.IsNullOrWhiteSpace(PresentUseConditionUnableCustomReason);
        }

        /// <summary>
        /// Checks if it is necessary to count down
        /// </summary>
        public bool NeedToShowEnableIntervalForUsing()
        {
            // Example: a begin time 90,000 ms after server now gives true. A begin of 0, or one
            // that has already passed, gives false.
            return PresentUseConditionEnableIntervalBeginTimestamp > 0 && LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow) < PresentUseConditionEnableIntervalBeginTimestamp;
        }

        /// <summary>
        /// Gets the whether the present can be used in the current time or not
        /// </summary>
        public bool CanUseNow()
        {
            // Checks run in this order: a start present blocked by CanUseStartPresentNow, missing
            // validation data, a running countdown, then a custom reason. Any one of them makes
            // the result false.
            if (Engine.Instance.Model.StartPresentId == Id && !Engine.Instance.Model.CanUseStartPresentNow)
            {
                return false;
            }
            
            if (ValidationInfo == null)
            {
                return false;
            }
            
            return (!NeedToShowEnableIntervalForUsing() && !NeedToShowUnableUseCustomReason());
        }

        /// <summary>
        /// Gets the format view of remaining time before the present can be used
        /// </summary>
        public string GetIntervalForUsingValue()
        {
            if (NeedToShowEnableIntervalForUsing())
            {
                TimeSpan span = TimeSpan.FromMilliseconds(
                    PresentUseConditionEnableIntervalBeginTimestamp - LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow));
                    
                // Hours come from TotalHours, so they do not wrap at 24. For example, 90,061,000
                // ms left gives 25:01:01.
                return FormatDigitWithZero((int)span.TotalHours) + ":" + FormatDigitWithZero(span.Minutes) + ":" + FormatDigitWithZero(span.Seconds);
            }
            
            return "00:00:00";
        }

        /// <summary>
        /// Pads values below 10 to two digits. Larger values, such as 125 hours, are returned
        /// unchanged.
        /// </summary>
        private string FormatDigitWithZero(int digit)
        {
            if (digit < 10)
            {
                return "0" + digit;
            }
            else
            {
                return digit.ToString();
            }
        }
    }
}
