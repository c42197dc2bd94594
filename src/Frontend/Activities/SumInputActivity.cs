using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
using BackendLibrary.Utils.i18n;

namespace Frontend.Activities
{
    /// <summary>
    /// The purchase sum for a loyalty card: the card's text, the sum, and Next, which validates the card with it.
    /// </summary>
    [Activity(Theme = "@style/SyveTorTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SumInputActivity : BaseActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.sum_input_layout);
            var card = LpBackend.Instance.GetCard(Intent.GetIntExtra("CARD_ID", 0));
            FindViewById<TextView>(Resource.Id.sum_input_text).Text = Intent.GetStringExtra("SUM_INPUT_TEXT");
            var sum = FindViewById<EditText>(Resource.Id.sum_input);
            NavigationButtons.SetOneLongAccentButton(I18N.NEXT, (sender, args) => LpBackend.Instance.OnClickedNextButtonOnSumInputScreen(sum.Text, card));
        }

        /// <summary>
        /// How to use the bonus card, while the client has not used it yet.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (LpBackend.Instance.GetCard(Intent.GetIntExtra("CARD_ID", 0)) is BonusCard)
            {
                HintsCenter.TryToShowValidateBonusCardHintOnSumInputScreen();
            }
        }
    }
}
