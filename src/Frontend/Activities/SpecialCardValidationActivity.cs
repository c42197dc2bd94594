/*
 * Shows a loyalty card's validation screen. OnCreate picks the card from the backend according to
 * the "VALIDATION_TYPE" extra, loads the QR image from the "QR_CODE" bytes and sets the title and
 * optional main text. It shows the digital code when a "DIGITAL_CODE" extra is present and the QR
 * code otherwise. For bonus cards the action bar can hold a switcher whose taps ask the backend
 * for the other code view. Done and Back both go through ExitFromValidationScreen, which notifies
 * the backend by card type, while OnResume and OnDestroy report navigation and closure.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;

using BackendLibrary;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;

using Frontend.Fragments;

using Frontend.Helpers;

namespace Frontend.Activities
{
    [Activity (Theme = "@style/SyveTorTheme", LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SpecialCardValidationActivity : BaseActivity
    {
        /// <summary>
        /// Stays null when "VALIDATION_TYPE" is missing (read as -1) or matches none of the four
        /// types. Then ExitFromValidationScreen notifies nothing, and OnResume and OnDestroy pass
        /// null to the backend.
        /// </summary>
        private Card _card;
        private ImageView _qrCode;
        private View _autoModeSwitcherContainer;
        /// <summary>
        /// Chooses what the next switcher tap requests: false asks for the digital code, true for
        /// the QR code. It starts false and flips after each tap.
        /// </summary>
        private bool _isInAutoMode;

        private LinearLayout _digitalCodeContainer;
        private ViewGroup _qrCodeContainer;
        private TextView _autoModeSwitcher;
        private TextView _digitalCode;
        private TextView _digitalCodeText;

        protected override void OnCreate (Bundle bundle)
        {
            base.OnCreate (bundle);
            SetContentView (Resource.Layout.special_card_validation_activity_screen_layout);

            if (this.Intent.GetIntExtra("VALIDATION_TYPE", -1) == (int)LpFrontend.ValidationType.DISCOUNTCARD) {
                _card = LpBackend.Instance.DiscountCard;
            }
            if (this.Intent.GetIntExtra("VALIDATION_TYPE", -1) == (int)LpFrontend.ValidationType.BONUSCARD) {
                _card = LpBackend.Instance.BonusCard;
            }
            if (this.Intent.GetIntExtra("VALIDATION_TYPE", -1) == (int)LpFrontend.ValidationType.PAYWITHPOINTS) {
                _card = LpBackend.Instance.PayWithPointsCard;
            }
            // A present is looked up by the "CARD_ID" extra (-1 when absent), and the backend is
            // also told the validation screen opened.
            if (this.Intent.GetIntExtra("VALIDATION_TYPE", -1) == (int)LpFrontend.ValidationType.PRESENT) {
                _card = LpBackend.Instance.GetCard(this.Intent.GetIntExtra("CARD_ID", -1));
                LpBackend.Instance.OnValidationScreenOpened();
            }

            _qrCode = FindViewById<ImageView> (Resource.Id.qr_code);
            LoadImage(_qrCode,this.Intent.GetByteArrayExtra("QR_CODE"), Consts.ImageTypesToLoad.QRcode);


            NavigationButtons = FindViewById<Customviews.NavigationButtonsView> (Resource.Id.navigation_buttons);

            NavigationButtons.SetOneLongAccentButton (BackendLibrary.Utils.i18n.I18N.DONE, ButtonAction);

            _digitalCodeContainer = FindViewById<LinearLayout> (Resource.Id.digital_code_container);
            _qrCodeContainer = FindViewById<ViewGroup> (Resource.Id.qr_code_container);
            _digitalCode = FindViewById<TextView> (Resource.Id.digital_code); 
            _digitalCodeText = FindViewById<TextView> (Resource.Id.digital_code_text);  

            _isInAutoMode = false;

            // Inflated without a parent; OnCreateOptionsMenu later attaches it as a menu item's
            // action view.
            _autoModeSwitcherContainer = LayoutInflater.From (this).Inflate (Resource.Layout.autoswitcher_qrcode_digitalcode, null, false);

            _autoModeSwitcher = _autoModeSwitcherContainer.FindViewById<TextView> (Resource.Id.autoswitcher_qrcode_digitalcode); 
            _autoModeSwitcher.SetTypeface (FontsLoader.LoadTypeface(this, FontsLoader.IconFontFilename), TypefaceStyle.Normal);

                
            // The handler only notifies the backend and flips the flag; it changes no container
            // itself. `_card as LoyaltyCard` passes null when the card is not a LoyaltyCard.
            _autoModeSwitcher.Click += (object sender, System.EventArgs args) => {  
                if(_isInAutoMode)
                    LpBackend.Instance.OnClickedShowQrCodeButtonOnLoyaltyCardScreen();
                else
                    LpBackend.Instance.OnClickedShowDigitalCodeButtonOnLoyaltyCardScreen(this.Intent.GetStringExtra("QR_CODE_STRING"), _card as LoyaltyCard);
                _isInAutoMode = !_isInAutoMode;
            };

            var mainText = this.Intent.GetStringExtra("VALIDATION_SCREEN_MAIN_TEXT");
            var titleText = this.Intent.GetStringExtra("VALIDATION_SCREEN_TITLE_TEXT");
            SupportActionBar.Title = titleText;

            // The main text fills discount_value only for a DiscountCard. Since screen_text below
            // also receives it, a discount card shows the text in both views.
            if(_card is DiscountCard && !string.IsNullOrEmpty(mainText)){
                var discountValue = FindViewById<TextView>( Resource.Id.discount_value );  
                discountValue.Visibility = ViewStates.Visible;
                discountValue.Text = mainText;
            } else {
                FindViewById<TextView>( Resource.Id.discount_value ).Visibility = ViewStates.Gone;
            }


            if (!string.IsNullOrEmpty(mainText)) {
                var screenText = FindViewById<TextView>( Resource.Id.screen_text );  
                screenText.Visibility = ViewStates.Visible;
                screenText.Text = mainText;
            } else {
                FindViewById<TextView>( Resource.Id.screen_text ).Visibility = ViewStates.Gone;
            }

            // Masking ScreenLayout with SizeMask isolates the size class; on small screens the
            // spacer's height drops to 0.
            if(( (int) Resources.Configuration.ScreenLayout & (int) ScreenLayout.SizeMask) == (int)ScreenLayout.SizeSmall){
                FindViewById( Resource.Id.space_view ).LayoutParameters.Height = 0;
            }

            // HasExtra decides, so a "DIGITAL_CODE" extra holding null still picks the digital
            // view.
            if (this.Intent.HasExtra("DIGITAL_CODE")) {
                ShowDigitalCodeContainer(this.Intent.GetStringExtra("DIGITAL_CODE"));
            } else {
                ShowQrCodeContainer();
            }
        }

        public void ShowQrCodeContainer() {
            _autoModeSwitcher.Text = "u";

            _digitalCodeContainer.Visibility = ViewStates.Gone;
            _qrCodeContainer.Visibility = ViewStates.Visible;
        }

        public void ShowDigitalCodeContainer(string code) {
            // In digital mode the switcher shows the QR code symbol.
            _autoModeSwitcher.Text = FontsLoader.IconFontSymbols.QrCode;

            _digitalCodeContainer.Visibility = ViewStates.Visible;
            _qrCodeContainer.Visibility = ViewStates.Gone;
            _digitalCode.Text = code;
            _digitalCodeText.Text = LpBackend.Instance.TextToShowWithDigitalCode;
        }

        public override bool OnCreateOptionsMenu (IMenu menu)
        {
            var result = base.OnCreateOptionsMenu(menu);

            // The switcher appears only when the backend allows it and the card is a BonusCard.
            // This relies on base.OnCreateOptionsMenu having added the digital_qr_code item, since
            // FindItem returns null otherwise.
            if (LpBackend.Instance.NeedToShowDigitalQrCodeButtonOnLoyaltyCardScreen() && _card is BonusCard)
            {
                var digitalCodeIcon = menu.FindItem(Resource.Id.digital_qr_code);
                digitalCodeIcon.SetActionView(_autoModeSwitcherContainer);
                digitalCodeIcon.SetVisible(true);
            }

            return result;
        }

        private void ButtonAction(object sender, System.EventArgs eventArgs)
        {
            ExitFromValidationScreen();
        }

        protected override void OnResume ()
        {
            base.OnResume ();

            // Reported on every resume, including returns from other screens, not just the first
            // show.
            LpBackend.Instance.OnNavigatedToLoyaltyCardValidationScreen(_card);
        }

        /// <summary>
        /// Calls no Finish itself; it only tells the backend which card's Done was pressed, passing
        /// the Id for a present.
        /// </summary>
        private void ExitFromValidationScreen()
        {
            if (_card is BonusCard) 
            {
                LpBackend.Instance.OnClickedDoneButtonOnBonusCardValidationScreen();
            }
            
            if (_card is DiscountCard) 
            {
                LpBackend.Instance.OnClickedDoneButtonOnDiscountCardValidationScreen();
            }

            if (_card is PayWithPointsCard)
            {
                LpBackend.Instance.OnClickedDoneButtonOnPayWithPointsCardValidationScreen();
            }

            if (_card is Present)
            {
                LpBackend.Instance.OnClickedDoneButtonOnPresentValidationScreen(_card.Id);
            }
        }

        public override void OnBackPressed ()
        {
            // base.OnBackPressed is not called, so Back does not finish the activity by itself and
            // takes the same path as Done.
            ExitFromValidationScreen();
        }

        protected override void OnDestroy ()
        {
            base.OnDestroy ();
            // Runs after base.OnDestroy and reports _card, which may be null.
            LpBackend.Instance.OnValidationScreenClosed(_card);
        }
    }

}
