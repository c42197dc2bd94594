/*
 * Shows one card, chosen by its id from the intent, on a single layout that each card type fills
 * differently. OnCreate loads the card into _card and sets the texts shared by coupons. A type
 * switch then fills texts, the one long navigation button and a list of tappable rows built by
 * AddItem, and each tap goes to a backend handler. OnContentUpdated then sets the image, and
 * BaseActivity.UpdateContent runs it again, so an image loaded later appears. _card is set once in
 * OnCreate and read by ScreenType, OnContentUpdated and OnResume.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
using BackendLibrary.Utils.i18n;
using Frontend.Helpers;
using Xamarin.Facebook.Share.Widget;
using SocialNetworkType = BackendLibrary.SocialNetworks.SocialAccount.SocialNetworkType;

namespace Frontend.Activities
{
    /// <summary>
    /// A card in full (extra CARD_ID): a present with its price and when it can be got, an offer, the pay-with-points card with
    /// the client's points, a card's links, phones or outlets, the pay-by-SMS card, a QR code (extra QR_CODE), a form, the
    /// invitation of a friend (with the client's invitation code fetched first; or posted to a social network), or a Facebook
    /// page to like, a VK group or a Tripadvisor review page to open.
    /// </summary>
    [Activity(Theme = "@style/SyveTorTheme", LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.Portrait)]
    public class CardActivity : BaseActivity
    {
        private Card _card;

        /// <summary>
        /// The first matching pattern wins, so a type deriving from a listed one gets that one's
        /// screen, and any other card gets a plain CardScreen.
        /// </summary>
        internal ApplicationScreenType ScreenType => _card switch
        {
            Present _ => ApplicationScreenType.PresentScreen,
            Offer _ => ApplicationScreenType.OfferScreen,
            PayWithPointsCard _ => ApplicationScreenType.PayWithPointsCardScreen,
            FormCard _ => ApplicationScreenType.FormCardScreen,
            PosOnMapCard _ => ApplicationScreenType.PosOnMapScreen,
            ShowQRCodeCard _ => ApplicationScreenType.CardValidationScreen,
            InviteFriendCard _ => ApplicationScreenType.InviteFriendScreen,
            AddReviewTripadvisorCard _ => ApplicationScreenType.TripadvisorScreen,
            SocialFollowingCard _ => ApplicationScreenType.FollowGroup,
            _ => ApplicationScreenType.CardScreen
        };

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // SetContentView also finds NavigationButtons through BaseActivity.InitNavigation, so
            // it must come before any case below uses them.
            SetContentView(Resource.Layout.card_screen_layout);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            // A missing CARD_ID extra becomes -1. _card is read as a card here and in later
            // callbacks, so the intent must name a card the backend has.
            _card = LpBackend.Instance.GetCard(Intent.GetIntExtra("CARD_ID", -1));
            SupportActionBar.Title = _card.PreviewText;

            var backend = LpBackend.Instance;
            // Non-coupons give null here, and ShowText hides a view whose text is null or empty.
            // Cases below may overwrite these two views afterwards.
            var coupon = _card as Coupon;
            ShowText(Resource.Id.tvCardScreenDescription, coupon?.ShortDescription);
            ShowText(Resource.Id.tvCardScreenDetails, coupon?.OfferDetails);
            // As in ScreenType, only the first matching case runs. Card types with no case keep
            // just the coupon texts and the image.
            switch (_card)
            {
                case Present present:
                    ShowText(Resource.Id.tvCardScreenPrice, present.GetPriceTextToShow(out _));
                    // The period shows only when the present says so; otherwise null hides the
                    // view.
                    ShowText(Resource.Id.tvCardScreenPeriod, present.NeedToShowActualPeriodLabel(true, out var period) ? period : null);
                    // At most one note shows. The reason the start present can't be got now wins,
                    // then the interval for using when it must show, else the custom reason.
                    ShowText(Resource.Id.tvCardScreenNote, LpBackendUtils.IsNeedToShowCantGetPresentNow(present.Id)
                        ? backend.Model.CantUseStartPresentReason
                        : present.NeedToShowEnableIntervalForUsing() ? present.GetIntervalForUsingValue() : present.PresentUseConditionUnableCustomReason);
                    NavigationButtons.SetOneLongAccentButton(I18N.REDEEM, (sender, args) => backend.OnClickedGetPresentOnPresentScreen(present.Id));
                    break;
                case Offer offer:
                    // A zero timestamp means no end date and hides the view. Otherwise it counts
                    // milliseconds from LpDateTime.DefaultDateTime, so 86,400,000 gives the day
                    // after it, written as dd.MM.yyyy.
                    ShowText(Resource.Id.tvCardScreenPeriod, offer.ExpirationTimestamp == 0 ? null
                        : I18N.ACTUAL_PERIOD_TO(LpDateTime.DefaultDateTime.AddMilliseconds(offer.ExpirationTimestamp).ToString("dd.MM.yyyy")));
                    if (offer.CallButtonOffer != null)
                    {
                        AddItem(offer.CallButtonOffer.Text, () => backend.Frontend.MakeCall(offer.CallButtonOffer.ActionText));
                    }
                    // The button bar shows only with a URL button; the handler is attached either
                    // way.
                    NavigationButtons.Visibility = offer.OpenUrlButtonOffer == null ? ViewStates.Gone : ViewStates.Visible;
                    NavigationButtons.SetOneLongAccentButton(offer.OpenUrlButtonOffer?.Text, (sender, args) => backend.OpenUrlFromOffer(offer));
                    break;
                case PayWithPointsCard _:
                    ShowText(Resource.Id.tvCardScreenPrice, backend.Model.GetPointsAmount().ToString());
                    NavigationButtons.SetOneLongAccentButton(I18N.REDEEM, (sender, args) => backend.OnClickedToPayWithPoints());
                    break;
                case PayBySmsCard sms:
                    ShowText(Resource.Id.tvCardScreenDescription, sms.SmsText);
                    ShowText(Resource.Id.tvCardScreenDetails, sms.PhoneNumber);
                    NavigationButtons.SetOneLongAccentButton(I18N.PAY, (sender, args) => backend.Frontend.OpenSendSmsMessageScreen(sms.SmsText, sms.PhoneNumber));
                    break;
                case ShowQRCodeCard qr:
                    ShowText(Resource.Id.tvCardScreenDescription, qr.Text);
                    NavigationButtons.SetOneLongAccentButton(I18N.DONE, (sender, args) => Finish());
                    break;
                case FormCard form:
                    // The submit handler captures the proxies and hands them to the backend on
                    // tap, so the answers are read as they are then.
                    var answers = AddQuestionFields(FindViewById<ViewGroup>(Resource.Id.llCardScreenItems), form.FormQuestions);
                    NavigationButtons.SetOneLongAccentButton(form.SubmitButtonText, (sender, args) => backend.OnClickedSubmitButtonOnFormCardScreen(form, answers));
                    break;
                case InviteFriendCard invite:
                    // Until there is a promo code, a non-cancellable indicator covers the screen
                    // while a task generates one. BaseActivity removes it on pause or on the next
                    // Show or Hide call.
                    if (string.IsNullOrEmpty(backend.InviteFriendPromoCode))
                    {
                        ShowLoadingIndicator(I18N.PLEASE_WAIT);
                        Engine.ScheduleTaskImmediately(new GeneratePromoCodeTask());
                    }
                    NavigationButtons.SetOneLongAccentButton(I18N.CONTINUE, (sender, args) => backend.OnClickedInviteButtonOnInviteFriendFirstScreen(invite));
                    // Each iteration gets its own network variable, so each row's lambda reports
                    // its own network. The row label is the enum name.
                    foreach (var network in new[] { SocialNetworkType.Facebook, SocialNetworkType.Vkontakte })
                    {
                        AddItem(network.ToString(), () => backend.OnClickedSocialNetworkOnInviteFriendFirstScreen(network, invite));
                    }
                    break;
                case FollowGroupFacebookCard facebook:
                    NavigationButtons.Visibility = ViewStates.Gone;
                    // A Facebook like button for the page replaces the navigation buttons, and
                    // each detected like is reported to the backend.
                    var like = new LikeView(this);
                    like.SetObjectIdAndType(facebook.GroupId, LikeView.ObjectType.Page);
                    like.Liked += (sender, args) => backend.OnLikeFacebookDetected();
                    FindViewById<ViewGroup>(Resource.Id.llCardScreenItems).AddView(like);
                    break;
                case SocialFollowingCard social:
                    NavigationButtons.Visibility = ViewStates.Gone;
                    AddItem(social.Link, () => backend.OnClickedLinkOnFollowGroupScreen(social));
                    break;
                case OpenUrlCard links:
                    NavigationButtons.Visibility = ViewStates.Gone;
                    links.Buttons.ForEach(button => AddItem(button.Text, () => backend.OpenUrlOfCard(links, button)));
                    break;
                case MakeCallCard calls:
                    NavigationButtons.Visibility = ViewStates.Gone;
                    calls.Buttons.ForEach(button => AddItem(button.Text, () => backend.Frontend.MakeCall(button.ActionText)));
                    break;
                case PosOnMapCard outlets:
                    NavigationButtons.Visibility = ViewStates.Gone;
                    // Joins the name, the address, each phone as shown, then the opening hours
                    // with commas. Name A, address B, phones 1 and 2 and hours 9-18 give "A, B, 1,
                    // 2, 9-18".
                    outlets.Outlets.ForEach(outlet => AddItem(string.Join(", ", new[] { outlet.Name, outlet.Address }
                        .Concat(outlet.Phones.Select(phone => phone.PhoneToShow)).Append(outlet.OpeningHours)),
                        () => backend.Frontend.ShowPosOnMapNavigationScreen(outlet)));
                    break;
            }
            OnContentUpdated();
        }

        /// <summary>
        /// The QR code, or the card's big image once it is loaded, its preview till then.
        /// </summary>
        protected override void OnContentUpdated(Bundle bundle = null)
        {
            // A QR code in the intent replaces the card's image. Returning skips the card images
            // so they can't overwrite it.
            if (Intent.HasExtra("QR_CODE"))
            {
                LoadImage(FindViewById<ImageView>(Resource.Id.ivCardScreenImage), Intent.GetByteArrayExtra("QR_CODE"), Consts.ImageTypesToLoad.QRcode);
                return;
            }
            // The big image is used only once it is loaded. If it isn't loaded but the preview is,
            // the preview shows; if neither is loaded, the view keeps what it has.
            var image = _card.BigImage != null && _card.BigImage.IsLoaded() ? _card.BigImage : _card.PreviewImage;
            if (image != null && image.IsLoaded())
            {
                LoadLPImage(FindViewById<ImageView>(Resource.Id.ivCardScreenImage), image, Consts.ImageTypesToLoad.ImageView);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // At most one hint shows per resume: the get-present hint is tried only when the
            // points hint was not shown.
            if (_card is Present && !HintsCenter.TryToShowPointsHintOnPresentScreen(_card.Id))
            {
                HintsCenter.TryToShowGetPresentHintOnPresentScreen(_card.Id);
            }
        }

        /// <summary>
        /// Rows are inflated unattached and then added, so they appear in the order AddItem is
        /// called, after anything already in the container.
        /// </summary>
        private void AddItem(string text, Action onClick)
        {
            var items = FindViewById<ViewGroup>(Resource.Id.llCardScreenItems);
            var item = (TextView)LayoutInflater.From(this).Inflate(Resource.Layout.card_screen_item, items, false);
            item.Text = text;
            item.Click += (sender, args) => onClick();
            items.AddView(item);
        }
    }
}
