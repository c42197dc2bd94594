/*
 * Builds the phone-entry step of external registration from the backend's
 * ExternalRegistrationSettings: title, phone hint, prompt, checkbox label and a rules link
 * rendered from HTML. Continue passes the typed phone and the checkbox state to the backend. The
 * backend reports validation problems back through OnEditTextError, which shows them under the
 * phone field.
 */
using System;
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
using Android.Text;
using Android.Text.Method;

namespace Frontend.Activities.ExternalRegistration
{
    /// <summary>
    /// Represents ExternalRegistrationGreetingActivity screen.
    /// </summary>
    [Activity(Theme = "@style/SyveTorTheme.Greeting", LaunchMode = Android.Content.PM.LaunchMode.SingleTop, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateAlwaysHidden)]
    public class ExternalRegistrationGreetingActivity : BaseActivity
    {
        /// <summary>
        /// Kept as a field so OnEditTextError can attach an error after OnCreate has finished.
        /// </summary>
        private TextInputLayout _phoneInputWrapper;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate (bundle);

            SetContentView (Resource.Layout.greeting_layout);

            _showPointsAction = false;

            var settings = LpBackend.Instance.ExternalRegistrationSettings;

            FindViewById<TextView>( Resource.Id.text_screen_title ).Text = settings.Header;
            _phoneInputWrapper = FindViewById<TextInputLayout>( Resource.Id.phone_hint );
            _phoneInputWrapper.SetHint(settings.YourPhoneText);

            FindViewById<TextView>( Resource.Id.please_enter_text ).Text = settings.EnterPhoneText;
            FindViewById<TextView>( Resource.Id.skip_text ).Text = settings.CheckboxText;

            var phoneInput = FindViewById<StyledEditText>( Resource.Id.phone_input );
            phoneInput.SetLpPhoneStyle();

            TextView rulesLink = FindViewById<TextView>(Resource.Id.rules_link);
            // The <html> wrapper tags are stripped before Html.FromHtml, so "<html><a
            // ...>Rules</a></html>" is parsed as just the anchor. The text is emptied first and
            // the spanned result appended.
            rulesLink.Text = ""; 
            rulesLink.Append (Html.FromHtml (LpBackend.Instance.ExternalRegistrationSettings.EulaLink.Replace ("<html>", "").Replace ("</html>", "")));
            rulesLink.SetLinkTextColor (Resources.GetColor (Resource.Color.accent));
            // Without LinkMovementMethod the anchor would render, but taps on it would not open
            // it.
            rulesLink.MovementMethod = LinkMovementMethod.Instance;

            // The row is hidden for null, empty or whitespace-only CheckboxText such as "  ", yet
            // the checkbox's Checked value is still sent on Continue.
            FindViewById<ViewGroup>( Resource.Id.check_rules_container ).Visibility = string.IsNullOrWhiteSpace(settings.CheckboxText) ? ViewStates.Gone : ViewStates.Visible;

            NavigationButtons = this.FindViewById<NavigationButtonsView> (Resource.Id.navigation_buttons);
            NavigationButtons.SetOneLongAccentButton (BackendLibrary.Utils.i18n.I18N.CONTINUE, (sender, args) =>  {

                // Both values are read at tap time, not when the handler is created.
                LpBackend.Instance.OnClickedNextButtonOnExternalRegistrationStartScreen( phoneInput.Text, FindViewById<CheckBox>( Resource.Id.skip_checkbox ).Checked);
            });
        }

        protected override void OnEditTextError(string error, TextFieldErrorType type)
        {
            // Only the phone error type is shown here; other types are ignored.
            if(type == TextFieldErrorType.ExternalRegistrationStartScreenPhoneError){
                _phoneInputWrapper.SetErrorEnabled(true);
                _phoneInputWrapper.SetError(error);
            }
        }
    }
}
