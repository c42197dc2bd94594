/*
 * Handles GCM push events through the PushSharp service base. Registration results go to the
 * backend as the device token. Each incoming message is logged, saved as last_msg in shared
 * preferences, and then delivered. If the engine is running with an active activity, the backend
 * receives the text directly. Otherwise a system notification is posted that opens
 * MainScreenActivity while the engine runs, or StartApplication when it does not.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using BackendLibrary;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.LogFolder;
using Frontend.Activities;
using PushSharp.Client;
using Java.Lang;
using Color = Android.Graphics.Color;
using TaskStackBuilder = Android.Support.V4.App.TaskStackBuilder;

namespace Frontend.Helpers
{
    [Service] // Must use the service tag
    public class PushHandlerService : PushHandlerServiceBase
    {
        public const string KEY = "message";

        public PushHandlerService()
            : base(PushHandlerBroadcastReceiver.SENDER_IDS)
        {
        }

        protected override void OnRegistered(Context context, string registrationId)
        {
            LpBackend.Instance.SetDeviceToken(registrationId);
        }

        protected override void OnUnRegistered(Context context, string registrationId)
        {
            // Unregistering replaces the stored token with an empty string instead of leaving the
            // old ID in place.
            LpBackend.Instance.SetDeviceToken("");
        }

        protected override void OnMessage(Context context, Intent intent)
        {
            // A missing intent, extras or message key leaves the text empty, and an empty message
            // still goes through storing and notifying.
            var message = "";
            if (intent != null && intent.Extras != null && intent.Extras.Get(KEY) != null)
            {
                message = intent.Extras.Get(KEY).ToString();
            }
            LpLogger.LOG_I("Push message came: " + message);

            var edit = GetSharedPreferences(context.PackageName, FileCreationMode.Private).Edit();
            edit.PutString("last_msg", message);
            // Commit writes before the notification step, and each message overwrites the
            // previously saved one.
            edit.Commit();

            ScheduleNotification(LpPlatformConfiguration.ApplicationName, message);
        }

        protected override bool OnRecoverableError(Context context, string errorId)
        {
            LpLogger.LOG_W("GCM Error: " + errorId);
            return base.OnRecoverableError(context, errorId);
        }

        protected override void OnError(Context context, string errorId)
        {
            LpLogger.LOG_E("GCM Error: " + errorId);
        }

        private void ScheduleNotification(string title, string message)
        {
            if (LpBackend.IsEngineRunning())
            {
                if (LpFrontend.ActiveActivity == null)
                {
                    // App is alive but in background, so show it
                    CreateNotification(title, message, typeof(MainScreenActivity));
                }
                else
                {
                    // App is running in forefround, so show entering message for user
                    LpBackend.Instance.PushMessageReceivedWhileAppOpened(message);
                }
            }
            else
            {
                // App is dead, so start it completely
                CreateNotification(title, message, typeof(StartApplication));
            }
        }

        private void CreateNotification(string title, string message, System.Type activityToStart)
        {
            CreateNotificationCompat(title, message, activityToStart);
        }

        public void CreateNotificationCompat(string title, string message, System.Type activityToStart)
        {
            var builder = new NotificationCompat.Builder(this)
                          .SetContentTitle(title)
                          .SetContentText(message)
                          .SetAutoCancel(true);
            var style = new NotificationCompat.BigTextStyle();
            style.BigText(message);
            builder.SetStyle(style);
            // SdkInt above 20 means API 21 or later, which gets a separate small icon, a large
            // icon and the accent color; older versions use system_small_icon as the small icon
            // only.
            if ((int)Build.VERSION.SdkInt > 20)
            {
                builder.SetLargeIcon(BitmapFactory.DecodeResource(Resources, Resource.Drawable.system_small_icon));
                builder.SetSmallIcon(Resource.Drawable.ic_notification_small);
                builder.SetColor(Resources.GetColor(Resource.Color.accentColor).ToArgb());
            }
            else
            {
                builder.SetSmallIcon(Resource.Drawable.system_small_icon);
            }

            var resultIntent = new Intent(this, activityToStart);
            resultIntent.AddFlags(ActivityFlags.NewTask);
            resultIntent.AddFlags(ActivityFlags.ClearTop);

            // The task stack places the target activity's declared parents before it, so Back from
            // the opened screen leads through them.
            TaskStackBuilder stackBuilder = TaskStackBuilder.Create(this);
            stackBuilder.AddParentStack(Java.Lang.Class.FromType(activityToStart));
            stackBuilder.AddNextIntent(resultIntent);
            // Request code 0 with UpdateCurrent means that notifications opening the same activity
            // share one PendingIntent, refreshed by the newest.
            PendingIntent resultPendingIntent = stackBuilder.GetPendingIntent(0, (int)PendingIntentFlags.UpdateCurrent);
            builder.SetContentIntent(resultPendingIntent);

            var notificationManager = GetSystemService(NotificationService) as NotificationManager;
            var time = LpDateTime.DateTimeTotalSeconds(LpDateTime.Now);
            // The ID is 21313 plus the current second count modulo 100000; at 1234567 seconds, the
            // remainder 34567 gives 55880. Messages in different seconds get separate
            // notifications unless their counts differ by a multiple of 100000, when the newer one
            // replaces the older.
            var msgID = (int)(21313 + time % 100000);
            notificationManager.Notify(msgID, builder.Build());
        }
    }
}
