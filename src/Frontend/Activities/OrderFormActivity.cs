using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Utils.i18n;

namespace Frontend.Activities
{
    /// <summary>
    /// The delivery or pick-up order form (extra DELIVERY_FORM_TEXT): the menu's questions for the order; the button sends it.
    /// </summary>
    [Activity(Theme = "@style/SyveTorTheme", LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.SensorPortrait,
        WindowSoftInputMode = SoftInput.AdjustResize)]
    public class OrderFormActivity : BaseActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.order_form_layout);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.Title = I18N.CHECKOUT;
            _showPointsAction = false;

            FindViewById<TextView>(Resource.Id.tvOrderFormText).Text = Intent.GetStringExtra("DELIVERY_FORM_TEXT");
            var questions = LpBackend.Instance.DeliveryQuestions;
            var answers = AddQuestionFields(FindViewById<ViewGroup>(Resource.Id.llQuestions), questions);
            NavigationButtons.SetOneLongAccentButton(I18N.CHECKOUT, (sender, args) =>
            {
                if (LpBackendUtils.CheckAllAnswersCorrect(answers, questions))
                {
                    LpBackendUtils.SaveDeliveryInfoAnswers(answers.Select(answer => answer.GetAnswer()).ToList(), questions);
                    return;
                }
                LpBackendUtils.GetFirstIncorrectAnswer(answers, questions).SetFocusToAnswer();
                ApplicationMessage.CreateOkMessage(MessageLogicType.EnterCorrectAnswersForQuestions, I18N.PERSONAL_INFO_SCREEN_ENTER_CORRECT_INFO);
            });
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
