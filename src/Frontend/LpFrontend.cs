/*
 * Implements IFrontend for Android. Each call either starts an activity through Show, with the
 * extras that activity reads, or posts work to the UI thread that runs only when
 * BaseActivity.Current is the wanted screen type. State is static and shared by every instance:
 * Context (the last resumed screen, used to start activities and to reach the UI thread), the one
 * hint dialog, and the analytics tracker. QR codes are rendered here to PNG bytes and travel as
 * intent extras.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Billing;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
using BackendLibrary.Backend.ModelFolder.GiftCertificates;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.Backend.PaymentProcessing.Internal;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Frontend;
using BackendLibrary.LogFolder;
using BackendLibrary.SocialNetworks;
using BackendLibrary.UserInterface;
using BackendLibrary.Utils.i18n;
using Frontend.Activities;
using Frontend.Activities.Billing;
using Frontend.Activities.Delivery;
using Frontend.Activities.ExternalRegistration;
using Frontend.Activities.SmsAuthorization;
using Frontend.Customviews;
using Frontend.Helpers;
using QRCoder;
using AlertDialog = Android.Support.V7.App.AlertDialog;
using SocialNetworkType = BackendLibrary.SocialNetworks.SocialAccount.SocialNetworkType;
using Uri = Android.Net.Uri;

namespace Frontend
{
    /// <summary>
    /// The screens as the backend sees them: a screen is shown by starting its activity with the extras the activity reads, and
    /// updated through the activity when it is the one the user sees. Everything that touches views runs on the UI thread.
    /// </summary>
    public class LpFrontend : IFrontend
    {
        /// <summary>
        /// Sent as the int VALIDATION_TYPE extra of SpecialCardValidationActivity, so a member's
        /// position is the number the screen reads.
        /// </summary>
        public enum ValidationType
        {
            DISCOUNTCARD,
            BONUSCARD,
            PAYWITHPOINTS,
            PRESENT
        }

        /// <summary>
        /// Each QR module becomes a 10×10 pixel square in the PNG.
        /// </summary>
        private const int QrCodePixelsPerModule = 10;
        /// <summary>
        /// Static, so every LpFrontend instance hands out the same tracker.
        /// </summary>
        private static readonly ILpGoogleAnalyticsTracker GoogleAnalyticsTracker = new LpGoogleAnalyticsTracker();
        /// <summary>
        /// Holds only the latest dialog: a second hint overwrites the reference, and RemoveHint
        /// then dismisses only the newest.
        /// </summary>
        private static AlertDialog _hint;

        /// <summary>
        /// The screen that was resumed last (the loading screen sets itself when it is created).
        /// </summary>
        public static Context Context { get; set; }

        /// <summary>
        /// The name of the activity the user sees ("frontend.activities.MainScreenActivity"), null when the application is in the background.
        /// </summary>
        public static string ActiveActivity
        {
            get
            {
                // Only the namespace is lowercased; the class name keeps its case.
                var activity = BaseActivity.Current;
                return activity == null ? null : activity.GetType().Namespace.ToLower() + "." + activity.GetType().Name;
            }
        }

        public static void LogTasksAndBackStackStatistics(Context context, string place)
        {
            // Writes one info line: caller type, place, top screen, and whether the engine runs.
            LpLogger.LOG_I(context.GetType().Name + "." + place + ": active activity " + ActiveActivity + ", engine running " + LpBackend.IsEngineRunning());
        }

        /// <summary>
        /// A notification that opens the application (a push message that came while the application was not running).
        /// </summary>
        public static void CreateLocalNotification(string message, AbstractCard card, byte[] image)
        {
            // Uses Application.Context rather than the static Context, so the notification can be
            // built when no screen is resumed.
            var context = Application.Context;
            // NewTask is required when starting from a non-activity context. ClearTop applies when
            // the notification opens the launcher.
            var intent = new Intent(context, typeof(StartApplication)).AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
            var builder = new NotificationCompat.Builder(context).SetContentTitle(LpPlatformConfiguration.ApplicationName).SetContentText(message)
                .SetStyle(new NotificationCompat.BigTextStyle().BigText(message)).SetSmallIcon(Resource.Drawable.system_small_icon).SetAutoCancel(true)
                .SetContentIntent(TaskStackBuilder.Create(context).AddNextIntent(intent).GetPendingIntent(0, (int)PendingIntentFlags.UpdateCurrent));
            // Without an image, only the small icon is shown. The notification id is the card id,
            // or 0 without a card, so a later notice with the same id replaces the earlier one.
            if (image != null)
            {
                builder.SetLargeIcon(BitmapFactory.DecodeByteArray(image, 0, image.Length));
            }
            ((NotificationManager)context.GetSystemService(Context.NotificationService)).Notify(card == null ? 0 : card.Id, builder.Build());
        }

        /// <summary>
        /// Context must hold an activity, because its RunOnUiThread is what reaches the main
        /// thread.
        /// </summary>
        private static void OnUiThread(Action action)
        {
            ((Activity)Context).RunOnUiThread(action);
        }

        /// <summary>
        /// The action runs on the UI thread if the user sees a screen of that type then.
        /// </summary>
        private static void OnActivity<T>(Action<T> action) where T : BaseActivity
        {
            OnUiThread(() =>
            {
                // The type check runs when the posted action executes, not when it is posted. If
                // the top screen is not a T by then, the action is dropped silently.
                if (BaseActivity.Current is T activity)
                {
                    action(activity);
                }
            });
        }

        private static Intent Screen<T>() where T : Activity
        {
            // Intents are built from the static Context, the screen resumed last.
            return new Intent(Context, typeof(T));
        }

        private static void Show(Intent intent)
        {
            // Records a ClearTop start in the shared BaseActivity.IsClearingTop flag; |= never
            // lowers a flag another start has already raised.
            BaseActivity.IsClearingTop |= intent.Flags.HasFlag(ActivityFlags.ClearTop);
            Context.StartActivity(intent);
        }

        /// <summary>
        /// The loading screen, which starts, restarts or closes the application by the flag it is given.
        /// </summary>
        private static void ShowStartActivity(string flag)
        {
            // ClearTop finishes the screens above an existing loading screen. The flag extra
            // (FLAG_RESTART_APPLICATION or FLAG_EXIT_APPLICATION) tells it what to do next.
            Show(Screen<StartActivity>().PutExtra(flag, true).AddFlags(ActivityFlags.ClearTop));
        }

        private static Bundle CardBundle(int cardId)
        {
            // UpdateContent receives either this bundle, naming one card id, or null.
            var bundle = new Bundle();
            bundle.PutInt("CARD_ID", cardId);
            return bundle;
        }

        private static byte[] QrCode(string text)
        {
            // Error correction level M. The QR code is generated on the calling thread, before
            // Show.
            return new PngByteQRCode(QRCodeGenerator.GenerateQrCode(text, QRCodeGenerator.ECCLevel.M)).GetGraphic(QrCodePixelsPerModule);
        }

        private static void ShowHint<T>(Hint hint, Action onClose) where T : BaseActivity
        {
            // Keeps only texts that are non-null with a non-empty Value and joins them with line
            // breaks. Example: Text1 "A", Text2 null and Text3 "B" give "A\nB".
            var texts = new HintText[] { hint.Text1, hint.Text2, hint.Text3 }.Where(text => !string.IsNullOrEmpty(text?.Value)).Select(text => text.Value);
            // Not cancelable, so only OK closes the dialog and runs onClose. If T is not on top,
            // nothing is shown and onClose does not run.
            OnActivity<T>(activity => _hint = new AlertDialog.Builder(activity).SetTitle(hint.Header).SetMessage(string.Join("\n", texts))
                .SetCancelable(false).SetPositiveButton(I18N.OK, (sender, args) => onClose()).Show());
        }

        /// <summary>
        /// The main screen and a section in full show the same cards.
        /// </summary>
        private static void UpdateSectionScreens(Bundle bundle)
        {
            OnActivity<BaseActivity>(activity =>
            {
                // The main screen and the full-section screen are the only ones updated; any other
                // screen on top ignores the call.
                if (activity is MainScreenActivity || activity is FullSectionActivity)
                {
                    activity.UpdateContent(bundle);
                }
            });
        }

        private static void ShowCardScreen(Card card)
        {
            // Every card whose screen is CardActivity goes through here, with only its id as the
            // extra.
            Show(Screen<CardActivity>().PutExtra("CARD_ID", card.Id));
        }

        private static void RemoveHint()
        {
            // ?. makes this do nothing when no hint was ever shown; a dismissed dialog stays
            // referenced.
            OnUiThread(() => _hint?.Dismiss());
        }

        /// <summary>
        /// Uses the same flag as RestartApplication.
        /// </summary>
        public void ShowLoadingScreen() => ShowStartActivity("FLAG_RESTART_APPLICATION");
        public void ShowInfoScreen() => Show(Screen<InfoActivity>());
        /// <summary>
        /// whenShow is not passed on. The presence of CAN_GO_BACK is what makes QuestionsActivity
        /// open as the personal-info form.
        /// </summary>
        public void ShowPersonalInfoScreen(bool canGoBack, WhenShow whenShow) => Show(Screen<QuestionsActivity>().PutExtra("CAN_GO_BACK", canGoBack));
        /// <summary>
        /// The main screen, with only the loading screen beneath it: the screens of the loading flow (external registration) close.
        /// </summary>
        public void ShowMainScreen()
        {
            OnUiThread(() =>
            {
                // The list is taken before Show, so a screen opened by that start is not in it.
                // StartActivity and MainScreenActivity stay; every other open screen is finished
                // after the main screen has been requested.
                var loadingFlow = BaseActivity.Open.Where(screen => !(screen is StartActivity || screen is MainScreenActivity)).ToList();
                // ClearTop with SingleTop reuses a main screen already in the stack instead of
                // creating a second one.
                Show(Screen<MainScreenActivity>().AddFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop));
                loadingFlow.ForEach(screen => screen.Finish());
            });
        }
        public void ShowDebugScreen() => Show(Screen<DebugActivity>());
        public void ShowSumInputScreen(bool showDot, string text, LoyaltyCard card)
        {
            // showDot is not passed on; the screen reads only CARD_ID and SUM_INPUT_TEXT.
            Show(Screen<SumInputActivity>().PutExtra("CARD_ID", card.Id).PutExtra("SUM_INPUT_TEXT", text));
        }

        public void ShowBonusCardValidationScreen(string textToShowOnValidationScreen, string sumString, string qrString, string sumText)
        {
            // The title is sumText and sumString joined by a space, so "Sum:" and "500" give "Sum:
            // 500". A null or empty sumString leaves the title null.
            Show(Screen<SpecialCardValidationActivity>().PutExtra("VALIDATION_TYPE", (int)ValidationType.BONUSCARD)
                .PutExtra("QR_CODE", QrCode(qrString)).PutExtra("QR_CODE_STRING", qrString)
                .PutExtra("VALIDATION_SCREEN_MAIN_TEXT", textToShowOnValidationScreen)
                .PutExtra("VALIDATION_SCREEN_TITLE_TEXT", string.IsNullOrEmpty(sumString) ? null : sumText + " " + sumString));
        }

        public void ShowDiscountCardValidationScreen(string textToShowOnValidationScreen, string discountCardNumberString, string qrString)
        {
            Show(Screen<SpecialCardValidationActivity>().PutExtra("VALIDATION_TYPE", (int)ValidationType.DISCOUNTCARD)
                .PutExtra("QR_CODE", QrCode(qrString)).PutExtra("QR_CODE_STRING", qrString)
                .PutExtra("VALIDATION_SCREEN_MAIN_TEXT", textToShowOnValidationScreen)
                .PutExtra("VALIDATION_SCREEN_TITLE_TEXT", discountCardNumberString));
        }

        public void ShowPayWithPointsCardScreen(PayWithPointsCard payWithPointsCard) => ShowCardScreen(payWithPointsCard);

        public void ShowPayWithPointsCardValidationScreen(PayWithPointsCard payWithPointsCard, string textToShowOnValidationScreen, string qrCodeString)
        {
            Show(Screen<SpecialCardValidationActivity>().PutExtra("VALIDATION_TYPE", (int)ValidationType.PAYWITHPOINTS)
                .PutExtra("QR_CODE", QrCode(qrCodeString)).PutExtra("QR_CODE_STRING", qrCodeString)
                .PutExtra("VALIDATION_SCREEN_MAIN_TEXT", textToShowOnValidationScreen).PutExtra("VALIDATION_SCREEN_TITLE_TEXT", payWithPointsCard.PreviewText));
        }

        public void ShowPresentScreen(Present present) => ShowCardScreen(present);

        /// <summary>
        /// The present's QR code, or its digital code when the cashier takes that instead.
        /// </summary>
        public void ShowPresentValidationScreen(Present present, string textToShowOnValidationScreen, string qrCodeString, bool needToShowQRCode,
            string digitalValidationCode)
        {
            // Unlike the other validation screens, this one carries CARD_ID and no QR_CODE_STRING.
            var screen = Screen<SpecialCardValidationActivity>().PutExtra("VALIDATION_TYPE", (int)ValidationType.PRESENT).PutExtra("CARD_ID", present.Id)
                .PutExtra("QR_CODE", QrCode(qrCodeString)).PutExtra("VALIDATION_SCREEN_MAIN_TEXT", textToShowOnValidationScreen);
            // DIGITAL_CODE is added only when the QR code is not to be shown; the QR bytes are
            // sent in both cases.
            Show(needToShowQRCode ? screen : screen.PutExtra("DIGITAL_CODE", digitalValidationCode));
        }

        public void ShowOfferScreen(Offer offer) => ShowCardScreen(offer);
        public void ShowFollowGroupVkontakteScreen(FollowGroupVkontakteCard followGroupVkontakteCard) => ShowCardScreen(followGroupVkontakteCard);
        public void ShowFollowGroupFacebookScreen(FollowGroupFacebookCard followGroupFacebook) => ShowCardScreen(followGroupFacebook);
        public void ShowLikeFacebookScreen(FollowGroupFacebookCard followGroupFacebook) => ShowCardScreen(followGroupFacebook);
        public void ShowFollowTripadvisorScreen(AddReviewTripadvisorCard addReviewTripadvisorCard) => ShowCardScreen(addReviewTripadvisorCard);
        public void ShowMakeCallCardScreen(MakeCallCard makeCallCard) => ShowCardScreen(makeCallCard);
        public void ShowOpenUrlCardScreen(OpenUrlCard openUrlCard) => ShowCardScreen(openUrlCard);
        public void ShowPosOnMapCardScreen(PosOnMapCard posOnMap) => ShowCardScreen(posOnMap);

        public void ShowPosOnMapNavigationScreen(Outlet outlet)
        {
            // Metro stations are joined with ", ", so two stations arrive as one string.
            Show(Screen<OutletActivity>().PutExtra("OUTLET_NAME", outlet.Name).PutExtra("OUTLET_ADDRESS", outlet.Address)
                .PutExtra("OUTLET_METRO_STATIONS", string.Join(", ", outlet.MetroStations)).PutExtra("OUTLET_OPENING_HOURS", outlet.OpeningHours)
                .PutExtra("OUTLET_LATITUDE", outlet.Latitude).PutExtra("OUTLET_LONGITUDE", outlet.Longitude));
        }

        public void ShowDeliveryOrMenuScreen() => Show(Screen<MenuActivity>());
        public void ShowDeliveryCategoryScreen(MenuCategory category) => Show(Screen<CategoryActivity>().PutExtra("DELIVERY_CATEGORY_ID", category.Id));
        public void ShowDeliveryItemScreen(MenuCard menuItem) => Show(Screen<ItemActivity>().PutExtra("DELIVERY_MENU_ITEM_ID", menuItem.Id));
        public void ShowDeliveryCartScreen() => Show(Screen<CartActivity>());

        /// <summary>
        /// The form asks the menu's questions for the order (LpBackend.DeliveryQuestions).
        /// </summary>
        public void ShowDeliveryOrderFormScreen(List<Question> questions, string text)
        {
            // questions is not passed, because QuestionsActivity reads
            // LpBackend.Instance.DeliveryQuestions itself. CAN_GO_BACK is left out, so the screen
            // opens as the delivery form.
            Show(Screen<QuestionsActivity>().PutExtra("DELIVERY_FORM_TEXT", text));
        }

        public void ShowSlideshowScreen() => Show(Screen<SlideshowActivity>());
        public void ShowFormCardScreen(FormCard card) => ShowCardScreen(card);

        public void ShowRestoreAccountScreen(Question question, string text, bool notRememberButtonShowsTechsupportScreen = false)
        {
            // Both restore screens share one activity; the tech-support variant is the one without
            // QUESTION_ID.
            Show(Screen<RestoreAccountActivity>().PutExtra("QUESTION_ID", question.Id).PutExtra("TEXT", text)
                .PutExtra("NOT_REMEMBER_SHOWS_TECHSUPPORT", notRememberButtonShowsTechsupportScreen));
        }

        public void ShowRestoreAccountTechsupportScreen(string text) => Show(Screen<RestoreAccountActivity>().PutExtra("TEXT", text));
        /// <summary>
        /// The toast is posted to the UI thread and uses the static Context.
        /// </summary>
        public void ShowPopup(string messageText) => OnUiThread(() => Toast.MakeText(Context, messageText, ToastLength.Long).Show());
        public IMessageWithTextField CreateMessageWithTextField(Message message) => new LpMessageWithTextField(message);
        public IMessageSelectAnswer CreateMessageWithSelection(Message message) => new LpMessageWithSelection(message);
        public IMessageWithCheckBox CreateMessageWithCheckBox(Message message) => new LpMessageWithCheckBox(message);
        public IMessageWithStarsAndTextField CreateMessageWithStarsAndTextField(Message message) => new LpMessageWithStarsAndTextField(message);
        public IPlainMessage CreatePlainTextMessage(Message message) => new LpMessage(message);
        /// <summary>
        /// Points-only and points-with-text messages are both built as the plain LpMessage.
        /// </summary>
        public IMessageWithPoints CreatePointsOnlyMessage(Message serverMessage) => new LpMessage(serverMessage);
        public IMessageWithPoints CreatePointsWithTextMessage(Message serverMessage) => new LpMessage(serverMessage);
        /// <summary>
        /// Each hint is tied to one screen type and to the HintsCenter call that records it as
        /// closed.
        /// </summary>
        public void ShowFirstPresentHintOnMainScreen(Hint hint) => ShowHint<MainScreenActivity>(hint, HintsCenter.CloseFirstPresentHintOnMainScreen);
        public void ShowBonusCardHintOnMainScreen(Hint hint) => ShowHint<MainScreenActivity>(hint, HintsCenter.CloseBonusCardHintOnMainScreen);
        /// <summary>
        /// cardId is not used here, while the get-present hint below captures it for its close
        /// call.
        /// </summary>
        public void ShowPointsHintOnPresentScreen(int cardId, Hint hint) => ShowHint<CardActivity>(hint, HintsCenter.ClosePointsHint);
        public void ShowGetPresentHintOnPresentScreen(int cardId, Hint hint) => ShowHint<CardActivity>(hint, () => HintsCenter.CloseGetPresentHintOnPresentScreen(cardId));
        public void ShowValidateBonusCardHintOnSumInputScreen(Hint hint) => ShowHint<SumInputActivity>(hint, HintsCenter.CloseValidateBonusCardHint);
        public void ShowExitPresentValidationHintOnMainScreen(Hint hint) => ShowHint<MainScreenActivity>(hint, HintsCenter.CloseExitPresentValidationHint);
        public void ShowDigitalQrCodeButtonHintOnLoyaltyCardScreen(Hint hint) => ShowHint<SpecialCardValidationActivity>(hint, LpBackend.Instance.OnDigitalQrCodeHintClosed);
        /// <summary>
        /// All four removals dismiss the same single dialog, whatever screen it was shown on.
        /// </summary>
        public void RemoveAllHintsFromSumInputScreen() => RemoveHint();
        public void RemoveAllHintsFromMainScreen() => RemoveHint();
        public void RemoveAllHintsFromPresentScreen() => RemoveHint();
        public void RemoveAllHintsFromLoyaltyValidationScreen() => RemoveHint();
        /// <summary>
        /// A null bundle refreshes the section screens as a whole; UpdatePreviewImage sends one
        /// card's id instead.
        /// </summary>
        public void UpdateMainScreen() => UpdateSectionScreens(null);
        public void UpdatePreviewImage(Card card) => UpdateSectionScreens(CardBundle(card.Id));
        /// <summary>
        /// menuCategory is not used; the menu screen gets a null bundle.
        /// </summary>
        public void UpdateCategoryPreviewImage(MenuCategory menuCategory) => OnActivity<MenuActivity>(activity => activity.UpdateContent(null));
        public void UpdateMenuItemPreviewImage(MenuCard menuItem) => OnActivity<CategoryActivity>(activity => activity.UpdateContent(CardBundle(menuItem.Id)));
        public void UpdateMenuItemBigImage(MenuCard menuItem) => OnActivity<ItemActivity>(activity => activity.UpdateContent(CardBundle(menuItem.Id)));
        public void UpdateCartListOnDeliveryCartScreen() => OnActivity<CartActivity>(activity => activity.UpdateContent(null));
        public void SetLoadingScreenProgressBarValue(int percent) => OnActivity<StartActivity>(activity => activity.UpdateProgressBar(percent));
        /// <summary>
        /// ACTION_DIAL opens the dialer with the number filled in, and the user still places the
        /// call.
        /// </summary>
        public void MakeCall(string phone) => Show(new Intent("android.intent.action.DIAL", Uri.Parse("tel:" + phone)));
        /// <summary>
        /// openInFullBrowser is not used; the URL always goes to whatever app handles ACTION_VIEW.
        /// </summary>
        public void OpenUrl(string url, bool openInFullBrowser) => Show(new Intent(Intent.ActionView, Uri.Parse(url)));
        public void OnCouponImageLoaded(Card coupon) => OnActivity<CardActivity>(activity => activity.UpdateContent(CardBundle(coupon.Id)));
        public void OpenRateAppOnMarket(string urlToMarket) => Show(new Intent(Intent.ActionView, Uri.Parse(urlToMarket)));
        public void RestartApplication() => ShowStartActivity("FLAG_RESTART_APPLICATION");
        public void ExitApplication() => ShowStartActivity("FLAG_EXIT_APPLICATION");
        /// <summary>
        /// Opens the system wireless settings.
        /// </summary>
        public void OpenCheckConnectionSettings() => Show(new Intent("android.settings.WIRELESS_SETTINGS"));

        public ApplicationScreenType GetCurrentScreenType()
        {
            // When the application is in the background, Current is null and the switch falls
            // through to Default.
            switch (BaseActivity.Current)
            {
                case StartActivity _:
                    return ApplicationScreenType.SplashScreen;
                case MainScreenActivity _:
                    return ApplicationScreenType.MainScreen;
                // CardActivity and QuestionsActivity report their own screen type, which depends
                // on what they show.
                case CardActivity card:
                    return card.ScreenType;
                case OutletActivity _:
                    return ApplicationScreenType.OutletScreen;
                case FullSectionActivity _:
                    return ApplicationScreenType.FullSectionScreen;
                case SettingsActivity _:
                    return ApplicationScreenType.SettingsScreen;
                case InfoActivity _:
                    return ApplicationScreenType.InfoScreen;
                case DebugActivity _:
                    return ApplicationScreenType.DebugScreen;
                case SumInputActivity _:
                    return ApplicationScreenType.SumInputScreen;
                case SpecialCardValidationActivity _:
                    return ApplicationScreenType.LoyaltyCardValidationScreen;
                case ShowQrCodeActivity _:
                    return ApplicationScreenType.InviteFriendScreen;
                case TechSupportActivity _:
                    return ApplicationScreenType.TechSupportScreen;
                // The three registration screens share one screen type.
                case ExternalRegistrationGreetingActivity _:
                case ExternalRegistrationRegisterActivity _:
                case SmsAuthorizationActivity _:
                    return ApplicationScreenType.ExternalRegistration;
                case MenuActivity _:
                    return ApplicationScreenType.DeliveryMainMenuScreen;
                case CategoryActivity _:
                    return ApplicationScreenType.DeliveryCategoryScreen;
                case ItemActivity _:
                    return ApplicationScreenType.DeliveryMenuItemScreen;
                case CartActivity _:
                    return ApplicationScreenType.DeliveryCartScreen;
                case QuestionsActivity questions:
                    return questions.ScreenType;
                case BillsListActivity _:
                    return ApplicationScreenType.BillingsListScreen;
                case BillActivity _:
                    return ApplicationScreenType.BillScreen;
                default:
                    return ApplicationScreenType.Default;
            }
        }

        public void ShowPayBySmsCardScreen(PayBySmsCard payBySmsCard) => ShowCardScreen(payBySmsCard);
        /// <summary>
        /// Matches any screen that is a BaseDelivery, subclasses included.
        /// </summary>
        public void ShowDeliveryCartPanel() => OnActivity<BaseDelivery>(activity => activity.ShowCartBar());
        public void HideDeliveryCartPanel() => OnActivity<BaseDelivery>(activity => activity.HideCartBar());
        public void ShowDeliveryAddToCartControl() => OnActivity<BaseDelivery>(activity => activity.ShowDeliveryAddToCartControl());
        public void ShowDeliveryAddRemoveControl() => OnActivity<BaseDelivery>(activity => activity.ShowDeliveryAddRemoveControl());

        public void ShowQRCodeCardValidationScreen(string textToShowOnValidationScreen, string qrString, ShowQRCodeCard showQrCodeCard)
        {
            // The QR-code card reuses CardActivity with QR_CODE bytes;
            // textToShowOnValidationScreen is not passed.
            Show(Screen<CardActivity>().PutExtra("CARD_ID", showQrCodeCard.Id).PutExtra("QR_CODE", QrCode(qrString)));
        }

        /// <summary>
        /// Every screen is a BaseActivity, so the indicator goes to whatever screen is on top.
        /// </summary>
        public void ShowLoadingIndicator(string text) => OnActivity<BaseActivity>(activity => activity.ShowLoadingIndicator(text));
        public void HideLoadingIndicator() => OnActivity<BaseActivity>(activity => activity.HideLoadingIndicator());

        public void OpenSendSmsMessageScreen(string smsText, string phoneNumber)
        {
            // SENDTO with an smsto: URI opens a messaging app for that number, with sms_body as
            // the draft.
            Show(new Intent("android.intent.action.SENDTO", Uri.Parse("smsto:" + phoneNumber)).PutExtra("sms_body", smsText));
        }

        public bool IsNativeAppExist(SocialNetworkType type) => new SocialHelper(type).IsNativeApplicationExist();

        /// <summary>
        /// Signs in through the network's SDK (Facebook's or VK's), then posts the invitation.
        /// </summary>
        public void SocialNetworkLogin(SocialNetworkType type, InviteFriendCard card)
        {
            // Runs as the SDK's callback with the user id: the backend records the login, then the
            // invitation is posted at once.
            Action<string> onLoggedIn = id =>
            {
                LpBackend.Instance.OnLoggedInToSocialNetwork(type, id);
                ShowInviteFriendPostMessage(type, card);
            };
            OnActivity<BaseActivity>(activity =>
            {
                // Any network other than Facebook goes to VK.
                if (type == SocialNetworkType.Facebook)
                {
                    Xamarin.Facebook.Login.LoginManager.Instance.LogIn(activity, onLoggedIn);
                }
                else
                {
                    VKontakte.VKSdk.Login(activity, onLoggedIn);
                }
            });
        }

        /// <summary>
        /// The invitation with the client's code on the wall: Facebook's share dialog (which needs no app), VK's wall post.
        /// </summary>
        public void ShowInviteFriendPostMessage(SocialNetworkType type, InviteFriendCard card)
        {
            var message = InviteFriendMessage(card);
            // The Facebook post goes through SocialHelper and records nothing here. The VK post is
            // recorded with the backend under "vk" after the wall post.
            if (type == SocialNetworkType.Facebook)
            {
                new SocialHelper(type).PostMessageWithNativeApp(message);
                return;
            }
            // The link is appended to the text after a space, because the VK call takes one
            // string.
            VKontakte.VKSdk.WallPost(message.Message + " " + message.Link);
            LpBackend.Instance.AddSocialPost(new SocialPost("vk", message.Message));
        }

        public void ShowNativePostMessage(SocialNetworkType type, InviteFriendCard card)
        {
            new SocialHelper(type).PostMessageWithNativeApp(InviteFriendMessage(card));
        }

        private static SocialMessage InviteFriendMessage(InviteFriendCard card)
        {
            // Example: preview "Invite" and promo code "X1" give "Invite: X1"; the link is the
            // card's QrCodeLink.
            return new SocialMessage { Message = card.PreviewText + ": " + LpBackend.Instance.InviteFriendPromoCode, Link = card.QrCodeLink };
        }

        /// <summary>
        /// One activity covers both steps; CODE set to true selects the code step.
        /// </summary>
        public void ShowPhoneConfirmationEnterPhoneScreen(string textWhyConfirm) => Show(Screen<PhoneConfirmationActivity>().PutExtra("TEXT", textWhyConfirm));
        public void ShowPhoneConfirmationEnterCodeScreen() => Show(Screen<PhoneConfirmationActivity>().PutExtra("CODE", true));
        public void ShowMainScreenFullSectionAndroid(Section section) => Show(Screen<FullSectionActivity>().PutExtra("SECTION_ID", section.Id));
        public void ShowSettingsScreen() => Show(Screen<SettingsActivity>());
        public void ShowTechsupportScreen() => Show(Screen<TechSupportActivity>());
        public void ShowInviteFriendFirstScreen(InviteFriendCard card) => ShowCardScreen(card);

        public void ShowInviteFriendSecondScreen(InviteFriendCard card, string qrCodeString)
        {
            // card is not used; only the QR data is sent.
            Show(Screen<ShowQrCodeActivity>().PutExtra("QR_CODE", QrCode(qrCodeString)).PutExtra("QR_CODE_STRING", qrCodeString));
        }

        /// <summary>
        /// Any child section change refreshes the section screens as a whole.
        /// </summary>
        public void UpdateChildSectionImage(ChildSection section) => UpdateSectionScreens(null);
        /// <summary>
        /// Finishes only the top screen, and does nothing when no screen is shown.
        /// </summary>
        public void NavigateBack() => OnActivity<BaseActivity>(activity => activity.Finish());

        public void NavigateBackTwoScreens()
        {
            OnActivity<BaseActivity>(activity =>
            {
                // The counter is set before Finish, so the shared BaseActivity.ScreensToClose is
                // already 1 when the top screen goes; the second screen is left to BaseActivity.
                BaseActivity.ScreensToClose = 1;
                activity.Finish();
            });
        }

        public ISmartSelectCityMessage CreateSmartSelectDistrictMessage(ApplicationMessage message) => new LpSmartSelectCityMessage(message);
        public void ShowGiftCertificateImagesScreen() => Show(Screen<GiftCertificateActivity>());

        public void ShowGiftCertificateItemScreen(GiftCertificateImage certificateImage)
        {
            // certificateImage is not sent; only the page type selects the item view.
            Show(Screen<GiftCertificateActivity>().PutExtra("SCREEN_TYPE", (int)GiftCertificateActivity.PageType.ItemScreen));
        }

        public void ShowGiftCertificateFormScreen(GiftCertificateItem giftCertificateItem, GiftCertificateImage certificateImage, string email)
        {
            // The e-mail travels in a nested Bundle under GIFT_CERTIFICATE_PARAMS. The item and
            // image arguments are not sent.
            var parameters = new Bundle();
            parameters.PutString("EMAIL", email);
            Show(Screen<GiftCertificateActivity>().PutExtra("SCREEN_TYPE", (int)GiftCertificateActivity.PageType.FormScreen)
                .PutExtra("GIFT_CERTIFICATE_PARAMS", parameters));
        }

        public void UpdateGiftCertificateImage(GiftCertificateImage giftCertificate)
        {
            OnActivity<GiftCertificateActivity>(activity => activity.UpdateContent(CardBundle(giftCertificate.Id)));
        }

        /// <summary>
        /// The backend has told the user already: the e-mail field takes the focus to be corrected.
        /// </summary>
        public void OnIncorrectEmailOnGiftCertificateFormScreen()
        {
            // Runs only when the gift certificate screen is on top.
            OnActivity<GiftCertificateActivity>(activity => activity.FindViewById(Resource.Id.etGiftCertificateEmail).RequestFocus());
        }

        public void ShowBankCardsListScreen() => Show(Screen<BankCardListActivity>());

        public void ShowBankCardInputInformationScreen(double sum = -1, bool needToShowSumInput = false)
        {
            // -1 is the default sum. Both extras are always sent, so the screen cannot tell a
            // default from a given value by their presence.
            Show(Screen<BankCardInputInformationActivity>().PutExtra("SUM_INPUT_AMOUNT", sum).PutExtra("NEED_TO_SHOW_SUM_INPUT", needToShowSumInput));
        }

        /// <summary>
        /// The payment indicators reuse the general loading indicator with the PLEASE_WAIT text.
        /// </summary>
        public void ShowPaymentLoadingIndicator() => ShowLoadingIndicator(I18N.PLEASE_WAIT);
        public void HidePaymentLoadingIndicator() => HideLoadingIndicator();

        public void OpenPaymentProcessingWebPage(string html, bool needToRememberCard)
        {
            // The HTML travels as an intent extra, and PaymentWebPageActivity loads it.
            Show(Screen<PaymentWebPageActivity>().PutExtra("HTML", html).PutExtra("NEED_TO_REMEMBER_CARD", needToRememberCard));
        }

        public void UpdateBankCardsListScreen() => OnActivity<BankCardListActivity>(activity => activity.UpdateContent(null));
        /// <summary>
        /// Geofencing is set up by LpApplication, not by a screen.
        /// </summary>
        public void UpdateGeofenceZones() => LpApplication.UpdateGeofenceZonesAndInitGeofencing();
        public void ShowDigitalLoyaltyCardCode(string code) => OnActivity<SpecialCardValidationActivity>(activity => activity.ShowDigitalCodeContainer(code));
        public void ShowLoyaltyCardQrCode() => OnActivity<SpecialCardValidationActivity>(activity => activity.ShowQrCodeContainer());
        public void ShowBillingsListScreen() => Show(Screen<BillsListActivity>());
        public void ShowBillScreen(Bill bill) => Show(Screen<BillActivity>().PutExtra("ITEM_ID", bill.Id));
        /// <summary>
        /// Both payment screens get only the amount; the chosen card or cards are not sent.
        /// </summary>
        public void ShowOneCardPaymentScreen(BankCard bankCard, double amount) => Show(Screen<CardsPaymentActivity>().PutExtra("SUM_INPUT_AMOUNT", amount));
        public void ShowMultipleCardsPaymentScreen(List<BankCard> bankCards, double amount) => Show(Screen<CardsPaymentActivity>().PutExtra("SUM_INPUT_AMOUNT", amount));
        public void ShowExternalRegistrationStartScreen() => Show(Screen<ExternalRegistrationGreetingActivity>());
        /// <summary>
        /// The registration form and SMS authorization both read the phone from MESSAGE_PHONE.
        /// </summary>
        public void ShowExternalRegistrationFormScreen(string phoneNumber) => Show(Screen<ExternalRegistrationRegisterActivity>().PutExtra("MESSAGE_PHONE", phoneNumber));
        public void ShowSmsAuthorizationScreen(string phone) => Show(Screen<SmsAuthorizationActivity>().PutExtra("MESSAGE_PHONE", phone));
        public void SetTextFieldError(string error, TextFieldErrorType type) => OnActivity<BaseActivity>(activity => activity.ShowEditTextError(error, type));
        public void RestartSmsAuthorizationTimer() => OnActivity<SmsAuthorizationActivity>(activity => activity.RestartTimer());
        /// <summary>
        /// Returns the one static tracker shared by all instances.
        /// </summary>
        public ILpGoogleAnalyticsTracker GetLpGoogleAnalyticsTracker() => GoogleAnalyticsTracker;
        public void ShowTriggerOpenUrlCardScreen(OpenUrlCard card) => ShowCardScreen(card);
    }
}
