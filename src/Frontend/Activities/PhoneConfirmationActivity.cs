/*
 * Serves both steps of phone confirmation on one screen. The boolean CODE extra, read once, picks
 * the button label and which backend handler gets the typed text. The TEXT extra fills the prompt
 * above the sum-input layout's field.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Utils.i18n;

namespace Frontend.Activities
{
    /// <summary>
    /// The phone to confirm (extra TEXT: why), then (extra CODE) the code of the SMS sent to it.
    /// </summary>
    [Activity(Theme = "@style/SyveTorTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class PhoneConfirmationActivity : BaseActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.sum_input_layout);
            _showPointsAction = false;

            // Without a CODE extra this is the first step, which asks for the phone number.
            var code = Intent.GetBooleanExtra("CODE", false);
            ShowText(Resource.Id.sum_input_text, Intent.GetStringExtra("TEXT"));
            var input = FindViewById<EditText>(Resource.Id.sum_input);
            // The handler reads input.Text when tapped, so it sends whatever the field holds at
            // that moment.
            NavigationButtons.SetOneLongAccentButton(code ? I18N.CONTINUE : I18N.NEXT, (sender, args) =>
            {
                if (code)
                {
                    LpBackend.Instance.OnClickedContinueButtonOnPhoneConfirmationCodeScreen(input.Text);
                }
                else
                {
                    LpBackend.Instance.OnClickedGetCodeButtonOnPhoneConfirmationScreen(input.Text);
                }
            });
        }
    }
}
