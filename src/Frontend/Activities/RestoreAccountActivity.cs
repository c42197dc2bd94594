/*
 * Builds the points-restoring screen from intent extras: the TEXT prompt and a personal-info
 * question looked up by QUESTION_ID. With a question it shows one answer field, a Continue button
 * that passes the answer to the backend, and a now-visible forget button. Without one, the only
 * action is a call to tech support.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using BackendLibrary;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.Utils.i18n;

namespace Frontend.Activities
{
    /// <summary>
    /// Restoring the points (extra TEXT): by the answer to a personal-info question (extra QUESTION_ID: the phone or the e-mail),
    /// with "I don't remember" for the other ways; without a question, by calling support.
    /// </summary>
    [Activity(Theme = "@style/SyveTorTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class RestoreAccountActivity : BaseActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.questions_layout);
            _showPointsAction = false;

            var backend = LpBackend.Instance;
            ShowText(Resource.Id.tvQuestionsText, Intent.GetStringExtra("TEXT"));
            // An absent QUESTION_ID reads as 0; a null result, for any id, switches the screen to
            // the support-call button alone.
            var question = Question.GetQuestion(Intent.GetIntExtra("QUESTION_ID", 0), backend.PersonalInfoQuestions);
            if (question == null)
            {
                NavigationButtons.SetOneLongAccentButton(I18N.CALL_TO_TECHSUPPORT, (sender, args) => backend.MakeCallToTechsupport());
                // Returning here skips building the answer field and wiring the forget button.
                return;
            }
            // AddQuestionFields returns one answer per question, so for this one-item list index 0
            // is the only answer.
            var answer = AddQuestionFields(FindViewById<ViewGroup>(Resource.Id.llQuestions), new List<Question> { question })[0];
            // GetAnswer is called on tap, not now, so it sends what the client typed.
            NavigationButtons.SetOneLongAccentButton(I18N.CONTINUE,
                (sender, args) => backend.OnClickedContinueButtonOnRestorePointsScreen(answer, question, answer.GetAnswer().ToString()));
            var forget = FindViewById(Resource.Id.btnQuestionsForget);
            forget.Visibility = ViewStates.Visible;
            // NOT_REMEMBER_SHOWS_TECHSUPPORT, false when absent, is read on tap and handed to the
            // backend with the question.
            forget.Click += (sender, args) =>
                backend.OnClickedForgetButtonOnRestorePointsScreen(question, Intent.GetBooleanExtra("NOT_REMEMBER_SHOWS_TECHSUPPORT", false));
        }
    }
}
