/*
 * Frontend-facing handlers and read-through accessors over the shared Engine.Instance model,
 * mostly for gift-certificate payments, bank cards, loyalty-card codes, bills and screen
 * analytics. Handlers check input or connectivity, show a message or loading indicator, and then
 * schedule a task with Engine.ScheduleTaskImmediately, so their results arrive later through those
 * tasks. In the payment flow, the certificate buy handler stores a PaymentProcessingModel on
 * Engine.Instance and schedules GetBoundBankCardsTask. The card-selection, CVV, new-card and
 * payment-page handlers that follow read that same model, so it must be set before they run. The
 * static LastObjectId is written by click handlers just before they open a screen, and is read and
 * cleared by the navigation analytics handler.
 */
using System;
using System.Collections.Generic;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.SocialNetworks;
using BackendLibrary.Backend.ModelFolder;
using System.Linq;
using BackendLibrary.Backend;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.Utils.i18n;
using System.Net.Http;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Frontend;
using BackendLibrary.UtilsFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
using BackendLibrary.UserInterface;
using BackendLibrary.Backend.ModelFolder.GiftCertificates;
using BackendLibrary.Backend.ModelFolder.Billing;
using BackendLibrary.Backend.PaymentProcessing.ForgetBankCard;
using BackendLibrary.Backend.PaymentProcessing.GetBoundBankCards;
using BackendLibrary.Backend.PaymentProcessing.GetPaymentStatus;
using BackendLibrary.Backend.PaymentProcessing.Internal;
using BackendLibrary.Backend.PaymentProcessing.PaymentIntent;
using BackendLibrary.Backend.PaymentProcessing;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.Blackbox;


namespace BackendLibrary
{
    public partial class LpBackend
    {
        /// <summary>
        /// Returns the first shown card that is a ShowMenuCard, or null when there is none; any
        /// exception while reading the model also yields null.
        /// </summary>
        public ShowMenuCard GetShowMenuCard()
        {
            try
            {
                return Engine.Instance.Model.ShownCards.Where(card => card is ShowMenuCard).Select(card => card as ShowMenuCard).FirstOrDefault();
            }
            catch
            {
                return null;
            }
        }
        public Boolean NeedToShowNavigationDrawerInviteFriend()
        {
            try
            {
                // True when AllCards holds at least one InviteFriendCard; any exception while
                // reading the model gives false, so the drawer entry is hidden.
                return Engine.Instance.Model.AllCards.OfType<InviteFriendCard>().Any();
            }
            catch
            {
                return false;
            }
        }
        public void OnClickedDismissButtonOnFeedbackMessageCard()
        {
            // Clearing the message hides the feedback card. The main screen is refreshed first,
            // then a save is scheduled so the dismissal is persisted.
            Engine.Instance.Model.CurrentFeedbackMessage = null;
            Frontend.UpdateMainScreen();
            Engine.ScheduleSaveModelImmediately();
        }
       
        public void OpenUrlFromOffer(Offer offer)
        {
            // With no secure token type the URL opens directly. Otherwise OpenUrlWithTokenTask
            // runs in the background, so a loading indicator is shown first.
            if (String.IsNullOrEmpty(offer.OpenUrlButtonOffer.SecureTokenType))
            {
                OpenUrl(offer.OpenUrlButtonOffer.ActionText, offer.OpenUrlButtonOffer.OpenInFullBrower);
            }
            else
            {
                Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
                Engine.ScheduleTaskImmediately(new OpenUrlWithTokenTask(offer.OpenUrlButtonOffer.SecureTokenType, offer.OpenUrlButtonOffer.ActionText, offer.OpenUrlButtonOffer.OpenInFullBrower));
            }
        }
        /// <summary>
        /// Carries the id of the item just clicked (certificate image, certificate item or bill)
        /// into the next analytics navigation entry.
        /// </summary>
        public static int LastObjectId{get;set;}

        /// <summary>
        /// For the listed detail screens the argument is replaced by LastObjectId. For example,
        /// clicking bill 42 sets LastObjectId to 42, and the BillScreen navigation then logs
        /// NavigationEntry("BillScreen", 42). Other screen types log the caller's objectId, which
        /// defaults to 0.
        /// </summary>
        public void OnScreenNavigatedForGoogleAnalytics(int objectId = 0)
        {
			var screenType = Frontend.GetCurrentScreenType();
		    switch (screenType)
		    {
                case ApplicationScreenType.CardScreen:
                case ApplicationScreenType.CardValidationScreen:
                case ApplicationScreenType.OutletScreen:
                case ApplicationScreenType.LoyaltyCardValidationScreen:
                case ApplicationScreenType.MultiItemScreen:
                case ApplicationScreenType.DeliveryCategoryScreen:
                case ApplicationScreenType.DeliveryMenuItemScreen:
                case ApplicationScreenType.FollowGroup:
                case ApplicationScreenType.TripadvisorScreen:
                case ApplicationScreenType.PresentScreen:
                case ApplicationScreenType.OfferScreen:
                case ApplicationScreenType.BonusCardValidationScreen:
                case ApplicationScreenType.DiscountCardValidationScreen:
                case ApplicationScreenType.PayWithPointsCardValidationScreen:
                case ApplicationScreenType.PayWithPointsCardScreen:
                case ApplicationScreenType.FormCardScreen:
                case ApplicationScreenType.FullSectionScreen:
                case ApplicationScreenType.BillScreen:
			        objectId = LastObjectId;
			        break;
                // ExternalRegistration, like any unlisted type, keeps the objectId passed in.
                case ApplicationScreenType.ExternalRegistration:
                    break;
		    }
            // The reset runs on every call, so an id from an earlier click is never attached to a
            // later screen.
            LastObjectId = 0;
            // When analytics is absent nothing is logged, but LastObjectId has still been cleared.
            if(Engine.Instance.Analytics != null)
            {
                Engine.Instance.Analytics.CurrentAnalyticsSession.AddEntry(new AnalyticsFolder.NavigationEntry(screenType.ToString(), objectId));
                Engine.Instance.Analytics.GoogleAnalytics.OnScreenNavigatedForGoogleAnalytics(screenType.ToString());
            }
        }

        

        public void SetConnectionType(NetworkState state)
        {
            Engine.SetConnectionType(state);
        }
        public void OnLikeFacebookDetected()
        {
            // Only acts when a Facebook card is being followed. The like is recorded on the
            // account, and the same Like object is passed to the exit handler.
            if (CurrentLikedFacebookCard != null)
            {
                var like = new Like(CurrentLikedFacebookCard.Id, CurrentLikedFacebookCard.GroupId, true, true);
                LpBackend.Instance.FacebookAccount.AddLike(like);
                LpBackend.Instance.OnExitFollowGroupFacebookScreen(CurrentLikedFacebookCard, like, true);
            }
        }

        public void OnNavigatedToDeliveryMenuScreen()
        {
            // This warning does not return early, so the working-hours check below can add a
            // second message.
            if (IsFeatureActive("delivery") && Engine.NetworkState == NetworkState.NoInternetConnection)
            {
                Frontend.ShowPopup(I18N.WARNING_DELIVERY_UNVAILABLE_NO_INTERNET);
            }
            
            // Without working hours no availability check is made and no message is shown.
            if (Engine.Instance.Model.Menu.DeliveryWorkingHours == null) return;

            // Day of week and time of day both come from LpDateTime.PartnerNow and are passed
            // together to the availability check.
            var now = LpDateTime.PartnerNow;
            var today = now.Date.DayOfWeek;
            var timeNow = now.TimeOfDay;

            if (!DeliveryDay.IsDeliveryAvaliable(today, timeNow))
            {
                // The message carries the menu's working-hours text so the user sees when delivery
                // is open.
                ApplicationMessage.CreateOkMessage(MessageLogicType.DeliveryIsNotAvailable, Engine.Instance.Model.Menu.DeliveryWorkingHoursText);

            }
        }


        /// <summary>
        /// This property and the others below read through to Engine.Instance on every get, so they
        /// always reflect the current model or billing object.
        /// </summary>
        public Analytics Analytics
        {
            get
            {
                return Engine.Instance.Analytics;
            }
        }        
        public String DeviceToken
        {
            get
            {
                return Engine.Instance.Model.DeviceToken;
            }
        }
        public BonusCard BonusCard
        {
            get
            {
                return Engine.Instance.Model.BonusCard;
            }
        }
        public DiscountCard DiscountCard
        {
            get
            {
                return Engine.Instance.Model.DiscountCard;
            }
        }
        public PayWithPointsCard PayWithPointsCard
        {
            get
            {
                return Engine.Instance.Model.PayWithPointsCard;
            }
        }
        /// <summary>
        /// Leave Feedback Screen
        /// </summary>
        public String TextLeaveFeedbackAfterBonusCardValidation
        {
            get
            {
                return Engine.Instance.Model.PartnerInfo.TextLeaveFeedbackAfterBonusCardValidation;
            }
        }
        /// <summary>
        /// Feedback Card
        /// </summary>
        public FeedbackMessage CurrentFeedbackMessage
        {
            get
            {
                return Engine.Instance.Model.CurrentFeedbackMessage;
            }
        }
        public void AddSocialPost(SocialPost socialPost)
        {
            // Appends to the model list only; no save is scheduled here.
            Engine.Instance.Model.UserSocialPosts.Add(socialPost);
        }
        public Present GetStartPresent()
        {
            // Returns null when the start present id resolves to a card that is not a Present.
            return GetCard(Engine.Instance.Model.StartPresentId) as Present;
        }

        public void OnLocationDetectedInSmartSelectCityMessage(double latitude, double longitude, ApplicationMessage message)
        {
            // The frontend message is cast with as, so it must implement ISmartSelectCityMessage.
            var smartSelectMessage = message.FrontendMessage as ISmartSelectCityMessage;
            // Districts and their polygons are checked in order, and the first polygon containing
            // the point decides the city. When none matches, the full list is shown with an
            // explanation.
            foreach (var district in message.Districts)
            {
                foreach (var polygon in district.Polygons)
                {
                    if (
                        smartSelectMessage.IsLocationInPolygon(polygon.DistrictPolygonPoints, latitude, longitude)
                        )
                    {
                        smartSelectMessage.UpdateAutoDetectionCityText(district.Name);
                        return;
                    }
                }
            }
            smartSelectMessage.ShowFullDistrictsList(I18N.CANNOT_AUTODETECT_CITY_SELECT_FROM_LIST);
        }
        
        public void OnClickedGiftCertificateImage(GiftCertificateImage certificateImage)
        {            
            // Set before the screen opens so the navigation analytics entry records this image id.
            LastObjectId = certificateImage.Id;
            Frontend.ShowGiftCertificateItemScreen(certificateImage);
            Analytics.GoogleAnalytics.GIFT_CERTIFICATES_IMAGE_SELECT(certificateImage.Id.ToString());            
        }
        public void OnClickedGiftCertificateItem(GiftCertificateItem giftCertificateItem, GiftCertificateImage certificateImage)
        {
            // Anything other than NormalConnection blocks the form with an OK message.
            if (Engine.NetworkState != NetworkState.NormalConnection)
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue, I18N.INET_REQUIRED_TO_CONTINUE);
                return;
            }
            var email = "";
            // Prefills the form with the first answered EditEmail personal-info question; the
            // email stays empty when there is none.
            foreach (var question in PersonalInfoQuestions.Where(question => question.Type == QuestionType.EditEmail && question.HasAnswer()))
            {
                email = question.EnteredAnswer.ToString();
                break;
            }
            LastObjectId = giftCertificateItem.Id; 
            Frontend.ShowGiftCertificateFormScreen(giftCertificateItem, certificateImage, email);
            Analytics.GoogleAnalytics.GIFT_CERTIFICATES_ITEM_SELECT(giftCertificateItem.Id.ToString());
        }
        public void OnClickedBuyButtonOnGiftCertificateFormScreen(String email, GiftCertificateImage giftCertificateImage, GiftCertificateItem giftCertificateItem)
        {
            Analytics.GoogleAnalytics.GIFT_CERTIFICATES_GO_TO_PAYMENT_CLICKED();
            // Only spaces are trimmed, and only for non-blank input. Blank or malformed addresses
            // then fail IsEmailCorrect and the form is flagged.
            if (!String.IsNullOrWhiteSpace(email))
            {
                email = email.Trim(' ');
            }
            if (!LpBackendUtils.IsEmailCorrect(email))
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.EnterCorrectAnswersForQuestions, I18N.PERSONAL_INFO_SCREEN_ENTER_CORRECT_INFO);
                Frontend.OnIncorrectEmailOnGiftCertificateFormScreen();
                return;
            }
            Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
            // Replaces any earlier payment model. The later card, CVV and new-card handlers read
            // this model, and its Amount is the item's price.
            Engine.Instance.PaymentProcessingModel = new PaymentProcessingModel(PaymentIntentTask.PaymentProcessType.BuyCertificate)
            {
                CertificateId = giftCertificateItem.Id,
                CertificateImageId = giftCertificateImage.Id,
                Amount = giftCertificateItem.Price,
                Email = email
            };

            // Fetches the user's saved cards for this purchase; the frontend continues from that
            // task's result.
            Engine.ScheduleTaskImmediately(new GetBoundBankCardsTask(PaymentIntentTask.PaymentProcessType.BuyCertificate));
        }

        public PaymentProcessingModel PaymentProcessingModel
        {
            get
            {
                return Engine.Instance.PaymentProcessingModel;
            }
        }

        /// <summary>
        /// Linear search over the current payment model's saved cards, returning null when no card
        /// has the id. PaymentProcessingModel must already be set.
        /// </summary>
        public BankCard GetBankCardById(int id)
        {
            foreach (var bankCard in Engine.Instance.PaymentProcessingModel.BankCards)
            {
                if (bankCard.BankCardId == id)
                {
                    return bankCard;
                }
            }
            return null;
        }
        public String TextToShowWithDigitalCode
        {
            get
            {
                return Engine.Instance.Model.PartnerInfo.TextToShowWithDigitalCode;
            }
        }        
        public String DigitalCodeValidationHintText
        {
            get
            {
                return Engine.Instance.Model.PartnerInfo.DigitalCodeValidationHintText;
            }
        }
        public ExternalSmsValidationSettings ExternalSmsValidationSettings
        {
            get
            {
                return Engine.Instance.Model.PartnerInfo.ExternalIntegration.ExternalSmsValidationSettings;
            }
        }
        public ExternalRegistrationSettings ExternalRegistrationSettings
        {
            get
            {
                return Engine.Instance.Model.PartnerInfo.ExternalIntegration.ExternalRegistrationSettings;
            }
        }
        
        public Billing Billing
        {
            get
            {
                return Engine.Instance.Billing;
            }
        }

        public LPImage PartnerImage
        {
            get
            {
                // Returns an image only when partner info and its info-screen image both exist and
                // the image has finished loading; otherwise the result is null.
                if (Engine.Instance.Model.PartnerInfo == null || Engine.Instance.Model.PartnerInfo.InfoScreenImage == null)
                {
                    return null;
                }
                return !Engine.Instance.Model.PartnerInfo.InfoScreenImage.IsLoaded() ? null : Engine.Instance.Model.PartnerInfo.InfoScreenImage;
            }
        }
        public void OnSelectBankCardForPayment(BankCard card)
        {
            Analytics.GoogleAnalytics.PAYMENT_PROCESSING_KNOWN_CARD_SELECTED();
            // Cards that need 3-D Secure first get a confirmation message; other cards go straight
            // to a payment intent.
            if (card.Need3DS)
            {
                ApplicationMessage.CreateNeed3DSMessage(card);
            }
            else
            {
                Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
                Engine.ScheduleTaskImmediately(new PaymentIntentTask(card));                
            }
        }
        public void OnClickedDeleteBankCardButton(BankCard card)  
        {
            // First step of deletion. Only OnClickedConfirmDeleteBankCard actually schedules
            // ForgetBankCardTask.
            ApplicationMessage.CreateDeleteBankCardMessage(card);
        }
        public void OnClickedConfirmDeleteBankCard(BankCard card)
        {
            Analytics.GoogleAnalytics.PAYMENT_PROCESSING_KNOWN_CARD_DELETED();
            Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
            Engine.ScheduleTaskImmediately(new ForgetBankCardTask(card));
        }
        public void OnClickedUseOtherBankCardForPayment()
        {
            Analytics.GoogleAnalytics.PAYMENT_PROCESSING_PAY_WITH_NEW_CARD();
            Frontend.ShowBankCardInputInformationScreen(-1, false);
        }
        public void OnEnterBadBankCardCVV(string cvv, BankCard card)
        {
            Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
            // Retries the payment intent for the same saved card with the re-entered CVV.
            Engine.ScheduleTaskImmediately(new PaymentIntentTask(card, cvv));
        }
        /// <summary>
        /// Return: true - не надо запускать индикатор перехода
        /// </summary>
        public bool OnNavigationEventAtPaymentProcessingWebPage(String uri, bool needToRememberCard)
        {
            // A navigation to a URI containing this return marker ends the payment page. The
            // status task then runs with the remember-card choice, and true is returned; any other
            // URI returns false.
            if (uri.Contains("payment-return.example"))
            {
                Frontend.ShowPaymentLoadingIndicator();
                Engine.ScheduleTaskImmediately(new GetPaymentStatusTask(needToRememberCard));
                return true;
            }
            return false;
        }
        public void OnClickedPayFromNewCardButton(string pan, string date, string cvv, bool needToRemember, double amount)
        {
            // Spaces are stripped only for the Luhn check. The date must be "MM/YY": for "12/27"
            // the month "12" parses, and "20" + "27" gives 2027. Any failed check shows the
            // incorrect-date message.
            if (!LpBackendUtils.LuhnCheck(pan.Replace(" ", "")) || 
                String.IsNullOrWhiteSpace(date) || 
                String.IsNullOrWhiteSpace(cvv) || 
                String.IsNullOrWhiteSpace(pan) || 
                !date.Contains("/") ||
                !int.TryParse(date.Split('/')[0], out _) ||
                !int.TryParse("20" + date.Split('/')[1], out _))
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.PaymentIntentStatusError, I18N.CREDIT_CARD_INCORRECT_DATE);
                return;
            }
            // For certificates the intent is built from raw card data with no saved card, passing
            // the CVV, the PAN as entered, numeric month and year, and the remember flag.
            if (Engine.Instance.PaymentProcessingModel.Type == PaymentIntentTask.PaymentProcessType.BuyCertificate)
            {
                var month = date.Split('/')[0];
                var year = "20" + date.Split('/')[1];
                Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
                Engine.ScheduleTaskImmediately(new PaymentIntentTask(null, cvv, pan, null, Convert.ToInt32(month), Convert.ToInt32(year), needToRemember));
                return;
            }
            // For utilities only the amount is stored, converted from double to decimal, and the
            // indicator is shown. Other process types do nothing after validation.
            if (Engine.Instance.PaymentProcessingModel.Type == PaymentIntentTask.PaymentProcessType.PublicUtilities)
            {
                Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
                Engine.Instance.PaymentProcessingModel.Amount = Convert.ToDecimal(amount);                
                return;
            }
        }
        public void OnClickedShowCVVHint()
        {
            ApplicationMessage.CreateCVVHintMessage();
        }

        public void SwitchWPCanUseGeolocation(bool isChecked)
        {
            Engine.Instance.PersistenceFields.WPCanUseGeolocation = isChecked;
        }
        public void SetApplePushNotificationsStatus(bool status)
        {
            Engine.Instance.Model.AppleSubscriptionToPushStatus = status;
        }
        public bool NeedToShowDigitalQrCodeButtonOnLoyaltyCardScreen()
        {
            // The digital-code button needs partner info plus non-blank hint and display texts.
            return Engine.Instance.Model.PartnerInfo != null &&
                   !String.IsNullOrWhiteSpace(Engine.Instance.Model.PartnerInfo.DigitalCodeValidationHintText) &&
                   !String.IsNullOrWhiteSpace(Engine.Instance.Model.PartnerInfo.TextToShowWithDigitalCode);
        }
        public void OnClickedShowDigitalCodeButtonOnLoyaltyCardScreen(String qrString, LoyaltyCard loyaltyCard)
        {
            Analytics.GoogleAnalytics.SHOW_DIGITAL_VALIDATION_CODE_BUTTON_PRESSED();
            Frontend.RemoveAllHintsFromLoyaltyValidationScreen();
            // A code already cached on the card is shown without any network use. Otherwise a
            // connection is required and GetDigitalCodeForQrCodeTask fetches one.
            if (loyaltyCard != null && !String.IsNullOrWhiteSpace(loyaltyCard.DigitalCodeForCurrentQrCode))
            {
                Frontend.ShowDigitalLoyaltyCardCode(loyaltyCard.DigitalCodeForCurrentQrCode);
            }
            else if (Engine.NetworkState != NetworkState.NormalConnection)
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue, I18N.INET_REQUIRED_TO_CONTINUE);
            }
            else
            {
                Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
                Engine.ScheduleTaskImmediately(new GetDigitalCodeForQrCodeTask(qrString, loyaltyCard));
            }
        }
        public void OnClickedShowQrCodeButtonOnLoyaltyCardScreen()
        {
            Analytics.GoogleAnalytics.SHOW_QR_VALIDATION_CODE_BUTTON_PRESSED();
            Frontend.ShowLoyaltyCardQrCode();
        }
        public void OnNavigatedToLoyaltyCardValidationScreen(Card loyaltyCard)
        {
            // The hint is tried only for bonus cards and only when the digital-code button is
            // available.
            if (!(loyaltyCard is BonusCard) || !NeedToShowDigitalQrCodeButtonOnLoyaltyCardScreen())
            {
                return;
            }
            HintsCenter.TryToShowDigitalQrCodeButtonHintOnLoyaltyCardScreen();
        }
        public void OnDigitalQrCodeHintClosed()
        {
            // The hint flag is cleared before the follow-up validation popup is shown.
            HintsCenter.IsShowingHintNow = false;            
            Frontend.ShowPopup(I18N.BC_VALIDATION_HINT); 
        }

        /// <summary>
        /// Flattens bills into one list in which each category is followed by its cards, in
        /// GetSortedBills order. For example, categories A with bills 1 and 2 and B with bill 3
        /// give [A, 1, 2, B, 3].
        /// </summary>
        public List<IMainScreenElement> GetBillingsListCards()
        {
            var result = new List<IMainScreenElement>();
            foreach (var category in Engine.Instance.Billing.GetSortedBills())
            {
                result.Add(category);
                result.AddRange(category.Cards.Cast<IMainScreenElement>());
            }
            return result;
        }
        public void OnClickedBillOnBillingsListScreen(int id)
        {
            // Opens the first bill with the id across all categories, setting LastObjectId first
            // for analytics. An unknown id does nothing.
            foreach (var bill in from category in Engine.Instance.Billing.GetSortedBills() from bill in category.Cards where id == bill.Id select bill)
            {
                LastObjectId = id;
                Frontend.ShowBillScreen(bill as Bill);
                return;
            }
        }
        public Bill GetBillById(int id)
        {
            // Same search, returning the bill or null. A matched card must be a Bill, because
            // Cast<Bill> throws on any other type.
            return Engine.Instance.Billing.GetSortedBills().SelectMany(category => category.Cards, (category, bill) => new { category, bill }).Where(a => a.bill.Id == id).Select(a => a.bill).Cast<Bill>().FirstOrDefault();
        }
        
    }
}
