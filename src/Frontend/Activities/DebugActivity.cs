/*
 * Fills two fields with the backend's current server URL and partner id, and wires four buttons to
 * the backend's debug handlers.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using BackendLibrary;

namespace Frontend.Activities
{
    /// <summary>
    /// The developers' screen of a test build: clear the cache, send the logs, sync now, another server or partner.
    /// </summary>
    [Activity(Theme = "@style/SyveTorTheme", LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.Portrait)]
    public class DebugActivity : BaseActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.debug_screen_layout);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            // OnCreateOptionsMenu reads this flag, and the menu is built after OnCreate, so
            // setting it here still hides the points.
            _showPointsAction = false;

            var backend = LpBackend.Instance;
            var server = FindViewById<EditText>(Resource.Id.etDebugServer);
            server.Text = backend.ServerUrl;
            var partnerId = FindViewById<EditText>(Resource.Id.etDebugPartnerId);
            partnerId.Text = backend.PartnerId.ToString();
            FindViewById(Resource.Id.btnDebugClearCache).Click += (sender, args) => backend.OnClickedClearCacheOnDebugScreen();
            FindViewById(Resource.Id.btnDebugSendLogs).Click += (sender, args) => backend.OnClickedSendLogsOnDebugScreen();
            FindViewById(Resource.Id.btnDebugDoSync).Click += (sender, args) => backend.OnClickedDoSyncOnDebugScreen();
            // Both fields are read at tap time. A partner id that doesn't parse, such as "abc",
            // keeps the current one, while "42" sends 42.
            FindViewById(Resource.Id.btnDebugChangeServer).Click +=
                (sender, args) => backend.OnClickedChangePersistenceFieldsOnDebugScreen(server.Text, int.TryParse(partnerId.Text, out var id) ? id : backend.PartnerId);
        }
    }
}
