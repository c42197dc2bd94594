/*
 * Collects the registration form. The phone passed in the "MESSAGE_PHONE" intent extra is shown
 * read-only, and the user enters name and surname. Hints and texts come from
 * ExternalRegistrationSettings. Continue sends phone, name and surname to the backend in that
 * order. The backend answers validation problems through OnEditTextError, which routes each error
 * type to its own field, and the Up arrow finishes the screen.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.Design.Widget;
using BackendLibrary;
using BackendLibrary.UserInterface;
using Frontend.Customviews;

namespace Frontend.Activities.ExternalRegistration
{
    /// <summary>
    /// Represents external registration personal data screen.
    /// </summary>
    [Activity(Theme = "@style/SyveTorTheme.Greeting", LaunchMode = Android.Content.PM.LaunchMode.SingleTop, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateAlwaysHidden)]
    public class ExternalRegistrationRegisterActivity : BaseActivity
    {
        /// <summary>
        /// The three wrappers are kept as fields so OnEditTextError can mark the matching field
        /// after OnCreate.
        /// </summary>
        private TextInputLayout _phoneInputWrapper;
        private TextInputLayout _nameInputWrapper;
        private TextInputLayout _surnameInputWrapper;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate (bundle);

            SetContentView (Resource.Layout.greeting_register_layout);
            // Enables the Up arrow handled in OnOptionsItemSelected.
            SupportActionBar.SetDisplayHomeAsUpEnabled (true);

            _showPointsAction = false;

            var settings = LpBackend.Instance.ExternalRegistrationSettings;

            FindViewById<TextView>( Resource.Id.text_screen_title ).Text = settings.Header;
            FindViewById<TextView>( Resource.Id.register_description_text ).Text = settings.EnterRegistrationDataText;

            _phoneInputWrapper = FindViewById<TextInputLayout>( Resource.Id.phone_hint );
            _phoneInputWrapper.SetHint(settings.YourPhoneText);
            // A null KeyListener blocks keyboard input, so the phone carried over from the
            // previous step cannot be edited here.
            FindViewById<TextView>( Resource.Id.phone_input ).KeyListener = null;

            _nameInputWrapper = FindViewById<TextInputLayout>( Resource.Id.register_name_hint );
            _nameInputWrapper.SetHint(settings.YourNameText);

            _surnameInputWrapper = FindViewById<TextInputLayout>( Resource.Id.register_surname_hint );
            _surnameInputWrapper.SetHint(settings.YourSurnameText);

            var phoneInput = FindViewById<StyledEditText>( Resource.Id.phone_input );
            // If the extra is absent, GetStringExtra returns null and the field starts empty.
            phoneInput.Text = Intent.GetStringExtra("MESSAGE_PHONE");
            phoneInput.SetLpPhoneStyle();

            NavigationButtons = this.FindViewById<NavigationButtonsView> (Resource.Id.navigation_buttons);
            NavigationButtons.SetOneLongAccentButton (BackendLibrary.Utils.i18n.I18N.CONTINUE, (sender, args) => {
                // Each field is read at tap time.
                LpBackend.Instance.OnClickedNextButtonOnExternalRegistrationFormScreen(phoneInput.Text, FindViewById<EditText>( Resource.Id.register_name_input ).Text, FindViewById<EditText>( Resource.Id.register_surname_input ).Text);
            });
        }

        public override bool OnOptionsItemSelected (IMenuItem item)
        {
            int itemId = item.ItemId;

            // Up finishes this activity and so returns to whatever lies below it in the back
            // stack; other items go to the base class.
            if (itemId == Android.Resource.Id.Home) {
                Finish ();
                return true;
            }

            return base.OnOptionsItemSelected (item);
        }


        protected override void OnEditTextError(string error, TextFieldErrorType type)
        {
            // Types outside the three form errors fall through untouched; nothing in this class
            // turns an error off once it is enabled.
            switch(type){
                case TextFieldErrorType.ExternalRegistrationFormScreenPhoneError:
                    _phoneInputWrapper.SetErrorEnabled(true);
                    _phoneInputWrapper.SetError(error);
                    break;
                case TextFieldErrorType.ExternalRegistrationFormScreenNameError:
                    _nameInputWrapper.SetErrorEnabled(true);
                    _nameInputWrapper.SetError(error);
                    break;
                case TextFieldErrorType.ExternalRegistrationFormScreenSurnameError:
                    _surnameInputWrapper.SetErrorEnabled(true);
                    _surnameInputWrapper.SetError(error);
                    break;
            }
        }
    }
}
