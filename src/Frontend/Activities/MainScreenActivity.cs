/*
 * Runs the main screen. OnCreate registers for push, shows the card list and wires the navigation
 * drawer items to backend handlers. OnStart refreshes the content each time the screen becomes
 * visible. That refresh sets the title, options menu, cards, the techsupport label and which
 * drawer items are visible. OnResume shows a pending message and then tries the hints.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Utils.i18n;
using Frontend.Activities.Main;
using Frontend.Helpers;
using PushSharp.Client;

namespace Frontend.Activities
{
    /// <summary>
    /// The main screen: the sections and cards, and the navigation items the partner has.
    /// </summary>
    [Activity(Theme = "@style/SyveTorTheme", LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainScreenActivity : BaseActivity
    {
        private ApplicationCardsAdapter _cardsAdapter;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.main_screen_layout);
            // Runs on every creation of this activity, using the sender ids from
            // PushHandlerBroadcastReceiver.
            PushClient.Register(this, PushHandlerBroadcastReceiver.SENDER_IDS);

            // Built without an id, unlike the section and category screens' adapters.
            _cardsAdapter = new ApplicationCardsAdapter();
            ShowCardsList(Resource.Id.rvMainScreenCards, _cardsAdapter);

            FindViewById(Resource.Id.tvNavigationTechsupport).Click += (sender, args) => LpBackend.Instance.OnClickedTechsupportOnNavigationDrawer();
            FindViewById(Resource.Id.tvNavigationSettings).Click += (sender, args) => LpBackend.Instance.OnClickedSettingOnNavigationDrawer();
            FindViewById(Resource.Id.tvNavigationInviteFriend).Click += (sender, args) => LpBackend.Instance.OnClickedInviteFriendOnNavigationDrawer();
            // Split order and show menu go through the same path as tapping their cards, using
            // each card's Id fetched at tap time.
            FindViewById(Resource.Id.tvNavigationSplitOrder).Click +=
                (sender, args) => LpBackend.Instance.OnClickedCardOnMainScreen(LpBackend.Instance.GetSplitOrderCard().Id);
            FindViewById(Resource.Id.tvNavigationShowMenu).Click +=
                (sender, args) => LpBackend.Instance.OnClickedCardOnMainScreen(LpBackend.Instance.GetShowMenuCard().Id);
        }

        protected override void OnStart()
        {
            base.OnStart();
            // The content is refreshed on every start, not only on creation, so returning to this
            // screen shows current data.
            OnContentUpdated();
        }

        /// <summary>
        /// Messages that came while another screen was shown are shown here, else the main screen's hints.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            Engine.Instance.MessageCenter.TryToShowNextMessage();
            // The first-present hint is tried only when the bonus card hint isn't shown, so one
            // resume shows at most one of the two.
            if (!HintsCenter.TryToShowBonusCardHintOnMainScreen())
            {
                HintsCenter.TryToShowFirstPresentHintOnMainScreen();
            }
        }

        protected override void OnContentUpdated(Bundle bundle = null)
        {
            SupportActionBar.Title = LpBackend.Instance.ApplicationName;
            InvalidateOptionsMenu();
            _cardsAdapter.Update();
            // Set on every update so server texts loaded after creation replace the key or
            // built-in label.
            FindViewById<TextView>(Resource.Id.tvNavigationTechsupport).Text = I18N.NAVIGATION_TECHSUPPORT;
            ShowNavigationItem(Resource.Id.tvNavigationSettings, LpBackend.Instance.NeedToShowNavigationDrawerSettings());
            ShowNavigationItem(Resource.Id.tvNavigationInviteFriend, LpBackend.Instance.NeedToShowNavigationDrawerInviteFriend());
            ShowNavigationItem(Resource.Id.tvNavigationSplitOrder, LpBackend.Instance.NeedToShowNavigationDrawerSplitOrder());
            ShowNavigationItem(Resource.Id.tvNavigationShowMenu, LpBackend.Instance.NeedToShowNavigationDrawerShowMenu());
        }

        private void ShowNavigationItem(int itemId, bool visible)
        {
            // Uses Gone rather than Invisible, so a hidden item takes up no space in the drawer.
            FindViewById(itemId).Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}
