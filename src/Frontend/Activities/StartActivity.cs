using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

using BackendLibrary;

using Frontend.Customviews;
using BackendLibrary.Backend.Exceptions;

namespace Frontend.Activities
{
    /// <summary>
    /// The loading screen activity.
    /// </summary>
    ///
    /// <remarks>
    /// This activity is this application's main activity. It represents this application entry point and shows loading screen
    /// untill this application is initialized and ready.
    /// </remarks>
    [Activity(Theme = "@style/SyveTorTheme.Launcher", ScreenOrientation = ScreenOrientation.Portrait)]
    public class StartActivity: BaseActivity
    {
        private ProgressBar _progressBar;

        /// <summary>
        /// Loads the loading screen.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate (savedInstanceState);

            // The frontend context points at this activity from creation on.
            LpFrontend.Context = this;

            SetContentView (Resource.Layout.loading_screen_layout);
            // The screen stays on while loading.
            this.Window.AddFlags(WindowManagerFlags.KeepScreenOn);

            SupportActionBar.Hide ();

            _progressBar = (ProgressBar)FindViewById (Resource.Id.progress_bar);
        }

        /// <summary>
        /// Starts, restarts or closes the application according to the intent flags.
        /// </summary>
        protected override void OnStart()
        {
            LpFrontend.LogTasksAndBackStackStatistics(this, "OnStart()");
            Log.Error("[IPL]", "StartActivity - OnStart()");
            base.OnStart ();
            try
            {
                // Flags are checked in the order start, exit, restart. Each is removed once
                // handled. A later OnStart on the same intent then falls through to the final
                // close, unless the minimize dialog is showing.
                if (Intent.GetBooleanExtra ("FLAG_START_APPLICATION", false)) {

                    // An engine still running from before is closed first, so the start begins
                    // from a closed state.
                    if (LpBackend.IsEngineRunning()) {
                        Log.Error("[IPL]", "Ololo Engine still running!");
                        LpBackend.Instance.OnApplicationClosed();    
                    }

                    Log.Error("[IPL]", "FlagStartApplication ");

                    Intent.RemoveExtra ("FLAG_START_APPLICATION");
                    CancelUnwatchedNotifications ();
                    // The backend is started before geofencing is set up.
                    LpBackend.Instance.OnApplicationStarted ();

                    LpApplication.UpdateGeofenceZonesAndInitGeofencing ();
                    return;
                }

                if (Intent.GetBooleanExtra ("FLAG_EXIT_APPLICATION", false)) {
                    Log.Error("[IPL]", "FlagExitApplication ");
                    Intent.RemoveExtra ("FLAG_EXIT_APPLICATION");
                    LpBackend.Instance.OnApplicationClosed ();
                    Finish ();
                    return;
                }

                if (Intent.GetBooleanExtra ("FLAG_RESTART_APPLICATION", false)) {
                    Log.Error("[IPL]", "FlagRestartApplication ");
                    Intent.RemoveExtra ("FLAG_RESTART_APPLICATION");
                    CancelUnwatchedNotifications ();
                    return;
                }

                if (PreventQuittingOnMinimizeDialogIsShowingNow) {
                    Log.Error("[IPL]", "PreventQuittingOnMinimizeDialogIsShowingNow ");
                    return;
                }

                // With no flag left, returning to the loading screen closes the application.
                LpBackend.Instance.OnApplicationClosed ();
                Finish ();
            }
            catch (Exception e)
            {
                LpUnhandledExceptionHandler.StartLpUnhandledExceptionHandler(null, e.Source, e.ToString());
            }
        }

		public override bool OnCreateOptionsMenu (IMenu menu)
		{
            //tottaly no menu for this activity
            return false;
		}


        /// <summary>
        /// Avoids initialisation.
        /// </summary>
        protected override void InitNavigation()
        {
        }

        protected override void OnResume()
        {
            var mainScreenActivity = typeof (MainScreenActivity).Name;
            // ActiveActivity is compared with the lowercased namespace plus the unchanged class
            // name, i.e. "frontend.activities.MainScreenActivity". If the main screen is active,
            // the app closes.
            if ((typeof (MainScreenActivity).Namespace.ToLower () + "." + mainScreenActivity).Equals (LpFrontend.ActiveActivity)) {

                OnBackPressed ();
            }
            base.OnResume ();
        }

        /// <summary>
        /// Updates progress bar.
        /// </summary>
        protected override void OnProgressBarUpdated(int progressValue)
        {
            _progressBar.Progress = progressValue;
        }

        /// <summary>
        /// Closes the application unless the minimize dialog is showing now.
        /// </summary>
        public override void OnBackPressed()
        {
	        // The same guard as in OnStart: while the minimize dialog is showing, Back does
	        // nothing.
	        if (!PreventQuittingOnMinimizeDialogIsShowingNow) {
		        LpBackend.Instance.OnApplicationClosed ();
		        base.OnBackPressed ();
	        }
        }

        /// <summary>
        /// Handles switching to another app the same way as the back button.
        /// </summary> 
        protected override void OnUserLeaveHint()
        {
            // Leaving for another app or the home screen also closes the application, subject to
            // the same guard.
            OnBackPressed();
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
        }


    }
}
