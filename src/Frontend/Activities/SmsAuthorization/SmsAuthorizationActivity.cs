/*
 * Runs the SMS code confirmation step. The phone number arrives in the "MESSAGE_PHONE" extra and
 * is used in the description text, the resend request and the Continue request. A countdown
 * started from OnCreate keeps the resend button disabled for RetrySmsRequestTimeoutSeconds and
 * updates a timer label every second, then enables the button and reveals the retry block. A
 * clickable span calls tech support, and the backend reports a bad code through OnEditTextError.
 * NoHistory keeps the screen out of the back stack once the user leaves it.
 */
using System;
using System.Linq;

using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Views;
using Android.Widget;

using BackendLibrary;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.UserInterface;
using BackendLibrary.Utils.i18n;

using Frontend.Customviews;
using Frontend.Helpers;

namespace Frontend.Activities.SmsAuthorization
{
    /// <summary>
    /// Represents external SMS confirmation screen.
    /// </summary>
    [Activity(Theme = "@style/SyveTorTheme.Greeting", LaunchMode = Android.Content.PM.LaunchMode.SingleTop, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateAlwaysHidden, NoHistory = true)]
    public class SmsAuthorizationActivity : BaseActivity
    {
        private Button _retryButton;
        private TextView _timeText;
        private TextInputLayout _codeInputWrapper;
        private EditText _codeInput;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate (bundle);

            SetContentView (Resource.Layout.sms_confirmation_greething_layout);
            SupportActionBar.SetDisplayHomeAsUpEnabled (true);

            _showPointsAction = false;

            var settings = LpBackend.Instance.ExternalSmsValidationSettings;

            FindViewById<TextView>( Resource.Id.text_screen_title ).Text = settings.Header;
            // SmsInformationText is a format string; with "Code sent to {0}" and phone "555" the
            // label reads "Code sent to 555".
            FindViewById<TextView>( Resource.Id.sms_description_text ).Text = string.Format(settings.SmsInformationText, Intent.GetStringExtra("MESSAGE_PHONE"));

            _codeInputWrapper = FindViewById<TextInputLayout>( Resource.Id.sms_code_hint );
            _codeInputWrapper.SetHint(settings.SmsEnterCodePlaceholderText);

            _timeText = FindViewById<TextView>( Resource.Id.sms_timer_text );
            _codeInput = FindViewById<EditText>( Resource.Id.sms_code_input );

            Typeface callTsTypeface = FontsLoader.LoadTypeface(this, FontsLoader.IconFontFilename);
            FindViewById<TextView>( Resource.Id.phone_ic ).SetTypeface(callTsTypeface, TypefaceStyle.Normal);
            FindViewById<TextView>( Resource.Id.phone_ic ).Text = "w";


            // The retry block stays hidden until the first countdown finishes; nothing here hides
            // it again.
            FindViewById<View>( Resource.Id.sms_retry_container ).Visibility = ViewStates.Gone;
            FindViewById<TextView>( Resource.Id.sms_not_recived_text ).Text = settings.SmsNotRecievedText;

            SpannableString span = new SpannableString(I18N.CALL_TO_TECHSUPPORT);
            // The span covers the whole text, from 0 to its length, so any tap on it triggers
            // CallTsSpan.OnClick.
            span.SetSpan(new CallTsSpan(), 0, I18N.CALL_TO_TECHSUPPORT.Length, SpanTypes.ExclusiveExclusive);
            TextView tsCall = FindViewById<TextView> (Resource.Id.ts_call_link);
            // The text is cleared and the spannable appended so the span is kept.
            // LinkMovementMethod is what delivers taps to the ClickableSpan.
            tsCall.Text = "";
            tsCall.Append(span);
            tsCall.MovementMethod = LinkMovementMethod.Instance;
            tsCall.SetLinkTextColor (Resources.GetColor(Resource.Color.primary_dark));

            _retryButton = FindViewById<Button>( Resource.Id.sms_retry );
            _retryButton.Text = settings.SmsRetryButtonText.ToUpper ();

            // Resend taps only reach the backend after the countdown has re-enabled the button.
            _retryButton.Click += (object sender, EventArgs args) => {
                LpBackend.Instance.OnClickedRequestSmsOnExternalSmsConfirmationScreen(Intent.GetStringExtra("MESSAGE_PHONE"));
            };

            NavigationButtons = this.FindViewById<NavigationButtonsView> (Resource.Id.navigation_buttons);
            NavigationButtons.SetOneLongAccentButton (I18N.CONTINUE, (sender, args) =>  {
                LpBackend.Instance.OnClickedNextButtonOnExternalSmsConfirmationScreen(Intent.GetStringExtra("MESSAGE_PHONE"), _codeInput.Text);
            });

            RestartTimer();
        }


        public override bool OnOptionsItemSelected (IMenuItem item)
        {
            int itemId = item.ItemId;

            if (itemId == Android.Resource.Id.Home) {
                Finish ();
                return true;
            }

            return base.OnOptionsItemSelected (item);
        }

        /// <summary>
        /// Public and wrapped in RunOnUiThread so it can be called off the UI thread. Each call
        /// disables the resend button and creates and starts a new timer without keeping a
        /// reference to it.
        /// </summary>
        public void RestartTimer()
        {
            this.RunOnUiThread (() => {
                _retryButton.Enabled = false;

                int seconds = LpBackend.Instance.ExternalSmsValidationSettings.RetrySmsRequestTimeoutSeconds;
                _timeText.Text = LpBackend.Instance.GetSmsAuthorizationTimerText(seconds);

                // The duration is seconds × 1000 ms with a 1000 ms tick, so for 60 it runs 60000
                // ms. The first callback runs at the end. The second runs on each tick with the
                // remaining milliseconds, truncated to whole seconds, so 59400 shows 59.
                new AndroidCountDownTimer(seconds * 1000, 1000, () => {
                    _retryButton.Enabled = true;
                    _timeText.Text = LpBackend.Instance.GetSmsAuthorizationTimerText(0);

                    FindViewById<View>( Resource.Id.sms_retry_container ).Visibility = ViewStates.Visible;
                }, remained => {
                    _timeText.Text = LpBackend.Instance.GetSmsAuthorizationTimerText((int) (remained / 1000));
                }).Start();
            });
        }

        protected override void OnEditTextError(string error, TextFieldErrorType type)
        {
            // Only the SMS code error is shown; other types are ignored.
            if(type == TextFieldErrorType.ExternalRegistrationFormSmsCodeError){
                _codeInputWrapper.SetErrorEnabled(true);
                _codeInputWrapper.SetError(error);
            }
        }

        /// <summary>
        /// Tapping the span asks the backend to place the tech-support call.
        /// </summary>
        internal class CallTsSpan:  ClickableSpan {
            public override void OnClick(View widget)
            {
                LpBackend.Instance.MakeCallToTechsupport();
            }
        }
    }
}
