/*
 * Forwards only: it starts StartActivity with FLAG_START_APPLICATION and finishes at once, and
 * NoHistory keeps it off the back stack, so Back from the loading screen does not return here.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Frontend.Activities
{
    /// <summary>
    /// The launcher: starts the application on the loading screen.
    /// </summary>
    [Activity(Label = "@string/app_name", Icon = "@drawable/icon", MainLauncher = true, NoHistory = true, Theme = "@style/SyveTorTheme.Launcher", ScreenOrientation = ScreenOrientation.Portrait)]
    public class StartApplication : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            StartActivity(new Intent(this, typeof(StartActivity)).PutExtra("FLAG_START_APPLICATION", true));
            Finish();
        }
    }
}
