using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Utils.i18n;
using Frontend.Helpers;

namespace Frontend.Activities
{
    /// <summary>
    /// A card in full (extra CARD_ID): a present with its price and when it can be got, an offer with its buttons, or the
    /// pay-with-points card with the client's points; the button gets the present, opens the offer or pays with points.
    /// </summary>
    [Activity(Theme = "@style/SyveTorTheme", LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.Portrait)]
    public class CardActivity : BaseActivity
    {
        private Card _card;

        internal ApplicationScreenType ScreenType => _card is Present ? ApplicationScreenType.PresentScreen
            : _card is Offer ? ApplicationScreenType.OfferScreen : ApplicationScreenType.PayWithPointsCardScreen;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.card_screen_layout);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            _card = LpBackend.Instance.GetCard(Intent.GetIntExtra("CARD_ID", -1));
            SupportActionBar.Title = _card.PreviewText;

            var coupon = _card as Coupon;
            ShowText(Resource.Id.tvCardScreenDescription, coupon?.ShortDescription);
            ShowText(Resource.Id.tvCardScreenDetails, coupon?.OfferDetails);
            switch (_card)
            {
                case Present present:
                    ShowText(Resource.Id.tvCardScreenPrice, present.GetPriceTextToShow(out _));
                    ShowText(Resource.Id.tvCardScreenPeriod, present.NeedToShowActualPeriodLabel(true, out var period) ? period : null);
                    ShowText(Resource.Id.tvCardScreenNote, LpBackendUtils.IsNeedToShowCantGetPresentNow(present.Id)
                        ? LpBackend.Instance.Model.CantUseStartPresentReason
                        : present.NeedToShowEnableIntervalForUsing() ? present.GetIntervalForUsingValue() : present.PresentUseConditionUnableCustomReason);
                    NavigationButtons.SetOneLongAccentButton(I18N.REDEEM, (sender, args) => LpBackend.Instance.OnClickedGetPresentOnPresentScreen(present.Id));
                    break;
                case Offer offer:
                    ShowText(Resource.Id.tvCardScreenPeriod, offer.ExpirationTimestamp == 0 ? null
                        : I18N.ACTUAL_PERIOD_TO(LpDateTime.DefaultDateTime.AddMilliseconds(offer.ExpirationTimestamp).ToString("dd.MM.yyyy")));
                    if (offer.CallButtonOffer != null)
                    {
                        ShowText(Resource.Id.btnCardScreenCall, offer.CallButtonOffer.Text).Click +=
                            (sender, args) => LpBackend.Instance.Frontend.MakeCall(offer.CallButtonOffer.ActionText);
                    }
                    NavigationButtons.Visibility = offer.OpenUrlButtonOffer == null ? ViewStates.Gone : ViewStates.Visible;
                    NavigationButtons.SetOneLongAccentButton(offer.OpenUrlButtonOffer?.Text, (sender, args) => LpBackend.Instance.OpenUrlFromOffer(offer));
                    break;
                default:
                    ShowText(Resource.Id.tvCardScreenPrice, LpBackend.Instance.Model.GetPointsAmount().ToString());
                    NavigationButtons.SetOneLongAccentButton(I18N.REDEEM, (sender, args) => LpBackend.Instance.OnClickedToPayWithPoints());
                    break;
            }
            OnContentUpdated();
        }

        /// <summary>
        /// The card's big image once it is loaded, its preview till then.
        /// </summary>
        protected override void OnContentUpdated(Bundle bundle = null)
        {
            var image = _card.BigImage != null && _card.BigImage.IsLoaded() ? _card.BigImage : _card.PreviewImage;
            if (image != null && image.IsLoaded())
            {
                LoadLPImage(FindViewById<ImageView>(Resource.Id.ivCardScreenImage), image, Consts.ImageTypesToLoad.ImageView);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (_card is Present && !HintsCenter.TryToShowPointsHintOnPresentScreen(_card.Id))
            {
                HintsCenter.TryToShowGetPresentHintOnPresentScreen(_card.Id);
            }
        }

        private TextView ShowText(int viewId, string text)
        {
            var view = FindViewById<TextView>(viewId);
            view.Text = text;
            view.Visibility = string.IsNullOrEmpty(text) ? ViewStates.Gone : ViewStates.Visible;
            return view;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
