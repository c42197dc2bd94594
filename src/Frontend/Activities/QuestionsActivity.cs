using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using BackendLibrary;
using BackendLibrary.Utils.i18n;

namespace Frontend.Activities
{
    /// <summary>
    /// Questions to answer: the menu's for a delivery or pick-up order (extra DELIVERY_FORM_TEXT), or the client's personal info
    /// (extra CAN_GO_BACK: whether the client may leave them unanswered). Answers the rules refuse are asked again.
    /// </summary>
    [Activity(Theme = "@style/SyveTorTheme", LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.SensorPortrait,
        WindowSoftInputMode = SoftInput.AdjustResize)]
    public class QuestionsActivity : BaseActivity
    {
        private bool _personalInfo;
        private bool _canGoBack;

        internal ApplicationScreenType ScreenType => _personalInfo ? ApplicationScreenType.PersonalInfoScreen : ApplicationScreenType.DeliveryFormScreen;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.questions_layout);
            _personalInfo = Intent.HasExtra("CAN_GO_BACK");
            _canGoBack = Intent.GetBooleanExtra("CAN_GO_BACK", true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(_canGoBack);
            SupportActionBar.Title = _personalInfo ? null : I18N.CHECKOUT;
            _showPointsAction = false;

            ShowText(Resource.Id.tvQuestionsText, Intent.GetStringExtra("DELIVERY_FORM_TEXT"));
            var questions = _personalInfo ? LpBackend.Instance.PersonalInfoQuestions : LpBackend.Instance.DeliveryQuestions;
            var answers = AddQuestionFields(FindViewById<ViewGroup>(Resource.Id.llQuestions), questions);
            NavigationButtons.SetOneLongAccentButton(_personalInfo ? I18N.DONE : I18N.CHECKOUT, (sender, args) =>
            {
                if (!LpBackend.Instance.CheckAnswers(answers, questions))
                {
                    return;
                }
                var entered = answers.Select(answer => answer.GetAnswer()).ToList();
                if (_personalInfo)
                {
                    LpBackendUtils.SavePersonalInfoAndShowMainScreen(entered, _canGoBack);
                }
                else
                {
                    LpBackendUtils.SaveDeliveryInfoAnswers(entered, questions);
                }
            });
        }

        /// <summary>
        /// Personal info that the client has to give keeps the screen.
        /// </summary>
        public override void OnBackPressed()
        {
            if (_canGoBack)
            {
                base.OnBackPressed();
            }
        }
    }
}
