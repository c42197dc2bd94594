using Android.App;
using Android.Graphics;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.QuestionProxy;
using BackendLibrary.UserInterface;
using BackendLibrary.UtilsFolder;
using Frontend.Activities.Main;
using Frontend.Customviews;
using Frontend.Helpers;

namespace Frontend.Activities
{
    /// <summary>
    /// The base of every screen. It tells LpFrontend which screen the user sees, and the engine when the whole application goes to
    /// the background (no screen of it is started any more) and when it comes back.
    /// </summary>
    public class BaseActivity : AppCompatActivity
    {
        /// <summary>
        /// Shared by all screens. It counts the screens between OnStart and OnStop, and is 0 only
        /// while no screen of the application is started.
        /// </summary>
        private static int _startedActivitiesCount;
        /// <summary>
        /// The engine that was told the application was minimised. Only that same engine is told
        /// when the application comes back, so an engine created since then gets no resume it never
        /// had a minimise for.
        /// </summary>
        private static Engine _minimizedEngine;
        private AlertDialog _loadingIndicator;

        protected bool _showPointsAction = true;

        /// <summary>
        /// The screen the user sees: the last one resumed, until it stops.
        /// </summary>
        internal static BaseActivity Current { get; private set; }

        /// <summary>
        /// Set while an intent with ClearTop closes the screens above its target: the application is not minimised then.
        /// </summary>
        internal static bool IsClearingTop;

        /// <summary>
        /// Screens still to close after the current one was closed (navigating back more than one screen).
        /// </summary>
        internal static int ScreensToClose;

        /// <summary>
        /// The screens created and not yet destroyed.
        /// </summary>
        internal static readonly List<BaseActivity> Open = new List<BaseActivity>();

        protected NavigationButtonsView NavigationButtons { get; set; }

        public bool PreventQuittingOnMinimizeDialogIsShowingNow { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Added on create and removed on destroy, so Open holds exactly the live screens.
            Open.Add(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Open.Remove(this);
        }

        public override void SetContentView(int layoutResID)
        {
            // Navigation is looked up after the layout is set, because FindViewById finds nothing
            // before that.
            base.SetContentView(layoutResID);
            InitNavigation();
        }

        protected virtual void InitNavigation()
        {
            // Null when the layout has no view with this id; screens whose bar has another id
            // assign NavigationButtons themselves.
            NavigationButtons = FindViewById<NavigationButtonsView>(Resource.Id.navigation_buttons);
        }

        /// <summary>
        /// The client's points in the action bar, unless the screen turns them off.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.action_bar_menu, menu);
            // The feature switch overrides every screen's own setting. When the points are not
            // shown, the item stays as the menu resource defines it.
            if (_showPointsAction && !LpBackend.Instance.IsFeatureActive("hide_points_everywhere"))
            {
                var points = (TextView)LayoutInflater.From(this).Inflate(Resource.Layout.points_action, null, false);
                points.Text = LpBackend.Instance.Model.GetPointsAmount().ToString();
                menu.FindItem(Resource.Id.points_action).SetActionView(points).SetVisible(true);
            }
            return true;
        }

        /// <summary>
        /// The action bar's Home closes the screen.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Post-increment tests the count before this start, so only the first screen started
            // after none resumes the engine. Android starts the next screen before it stops the
            // previous one, so moving between screens never drops the count to 0.
            if (_startedActivitiesCount++ == 0 && _minimizedEngine != null && _minimizedEngine == Engine.Instance)
            {
                _minimizedEngine = null;
                Engine.Instance.OnApplicationResumed();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            Current = this;
            // A resumed screen means any ClearTop navigation has ended.
            IsClearingTop = false;
            LpFrontend.Context = this;
            // Each screen resumed while the count is above 0 closes itself. For example, 2 closes
            // the next two resumed screens and the third stays. The return skips analytics for
            // screens only passing through.
            if (ScreensToClose > 0)
            {
                ScreensToClose--;
                Finish();
                return;
            }
            LpBackend.Instance.OnScreenNavigatedForGoogleAnalytics();
        }

        protected override void OnPause()
        {
            base.OnPause();
            // The loading dialog never outlives the screen's foreground time. A later
            // ShowLoadingIndicator creates a new one.
            HideLoadingIndicator();
        }

        protected override void OnStop()
        {
            base.OnStop();
            // Another screen may already have resumed and become Current before this one stops, so
            // only this screen's own reference is cleared.
            if (Current == this)
            {
                Current = null;
            }
            // Pre-decrement: the engine is minimised only when the last started screen stops. This
            // does not happen while ClearTop closes screens, and only if the engine is running.
            if (--_startedActivitiesCount == 0 && !IsClearingTop && LpBackend.IsEngineRunning())
            {
                _minimizedEngine = Engine.Instance;
                Engine.Instance.OnApplicationMinimized();
            }
        }

        protected virtual void OnContentUpdated(Bundle param = null)
        {
        }

        protected virtual void OnProgressBarUpdated(int progressValue)
        {
        }

        protected virtual void OnEditTextError(string error, TextFieldErrorType type)
        {
        }

        internal void UpdateContent(Bundle param)
        {
            OnContentUpdated(param);
        }

        internal void UpdateProgressBar(int progressValue)
        {
            OnProgressBarUpdated(progressValue);
        }

        internal void ShowEditTextError(string error, TextFieldErrorType type)
        {
            OnEditTextError(error, type);
        }

        internal void ShowLoadingIndicator(string text)
        {
            // At most one loading dialog per screen. It cannot be cancelled with Back, so only
            // HideLoadingIndicator or OnPause removes it.
            HideLoadingIndicator();
            _loadingIndicator = new AlertDialog.Builder(this).SetMessage(text).SetCancelable(false).Show();
        }

        internal void HideLoadingIndicator()
        {
            _loadingIndicator?.Dismiss();
            _loadingIndicator = null;
        }

        public void LoadImage(ImageView imageView, byte[] image, Consts.ImageTypesToLoad imageType)
        {
            imageView.SetImageBitmap(BitmapFactory.DecodeByteArray(image, 0, image.Length));
        }

        public void LoadLPImage(ImageView imageView, LPImage image, Consts.ImageTypesToLoad imageType)
        {
            LoadImage(imageView, image.Image, imageType);
        }

        /// <summary>
        /// The screen's list of cards (listId), one under another with the cards' spacing, filled by the adapter.
        /// </summary>
        protected void ShowCardsList(int listId, ApplicationCardsAdapter adapter)
        {
            var list = FindViewById<RecyclerView>(listId);
            list.SetLayoutManager(new LinearLayoutManager(this));
            list.AddItemDecoration(new ApplicationCardsItemDecorator(this));
            list.SetAdapter(adapter);
        }

        /// <summary>
        /// The text in its view, which shows only with a text.
        /// </summary>
        protected void ShowText(int viewId, string text)
        {
            var view = FindViewById<TextView>(viewId);
            view.Text = text;
            // Gone rather than Invisible, so a null or empty text takes no space.
            view.Visibility = string.IsNullOrEmpty(text) ? ViewStates.Gone : ViewStates.Visible;
        }

        /// <summary>
        /// The questions as fields in the container, with their answers so far: a text field, a check box (toggle) or a list of
        /// answers (combobox, the first item for none); a text-only question is its text. The proxies read the answers back.
        /// </summary>
        protected List<IQuestionProxy> AddQuestionFields(ViewGroup container, List<Question> questions)
        {
            var proxies = new List<IQuestionProxy>();
            foreach (var question in questions)
            {
                var answer = question.EnteredAnswer?.ToString();
                // Any question type other than TextOnly, Toggle or Combobox gets a text field.
                var layout = question.Type == QuestionType.TextOnly ? Resource.Layout.textelement : question.Type == QuestionType.Toggle
                    ? Resource.Layout.question_toggle : question.Type == QuestionType.Combobox ? Resource.Layout.question_spinner : Resource.Layout.question_field;
                var field = LayoutInflater.From(this).Inflate(layout, container, false);
                // The order matters: CheckBox and EditText both derive from TextView. A plain
                // TextView must stay the last (default) case.
                switch (field)
                {
                    case Spinner answers:
                        answers.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem,
                            question.Answers.Select(a => a.Text).Prepend("").ToList());
                        // FindIndex gives -1 when there is no answer or no match, so the selection
                        // is 0, the empty item. An answer matching Answers[2] selects item 3.
                        answers.SetSelection(question.Answers.FindIndex(a => a.Id.ToString() == answer) + 1);
                        break;
                    case CheckBox toggle:
                        toggle.Text = question.Text;
                        toggle.Checked = answer == "true";
                        break;
                    case EditText text:
                        text.Hint = question.Text;
                        text.Text = answer;
                        break;
                    default:
                        ((TextView)field).Text = question.Text;
                        break;
                }
                container.AddView(field);
                // The proxy keeps the view, type and question id, so the entered answers are read
                // from the fields later.
                proxies.Add(new QuestionProxy(field, question.Type, question.Id));
            }
            return proxies;
        }

        /// <summary>
        /// Notifications of the last run that the user did not open are out of date now.
        /// </summary>
        protected void CancelUnwatchedNotifications()
        {
            ((NotificationManager)GetSystemService(NotificationService)).CancelAll();
        }
    }
}
