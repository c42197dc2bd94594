// Stand-in for the Android platform (Mono.Android): Android.App (activities, the application, services,
// dialogs, notifications and the manifest attributes). The lifecycle itself is driven by ActivityThread. Draws nothing.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Activity : ContextThemeWrapper
    {
        internal bool Started;
        internal bool Resumed;
        internal bool Finishing;
        internal bool Destroyed;
        internal IMenu Menu;
        private FrameLayout content;
        private Window window;

        public Intent Intent { get; set; }

        public Window Window
        {
            get { return window ??= new Window(); }
        }

        /// <summary>Inflates the layout into the content frame (id Android.Resource.Id.Content).</summary>
        public virtual void SetContentView(int layoutResID)
        {
            content = new FrameLayout(this) { Id = Android.Resource.Id.Content };
            LayoutInflater.From(this).Inflate(layoutResID, content, true);
        }

        public virtual View FindViewById(int id)
        {
            return content?.FindViewById(id);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)FindViewById(id);
        }

        /// <summary>The activity is torn down on the UI thread once the current work is done.</summary>
        public virtual void Finish()
        {
            if (!Finishing)
            {
                Finishing = true;
                ActivityThread.Post(() => ActivityThread.Destroy(this, true));
            }
        }

        public void RunOnUiThread(Action action)
        {
            ActivityThread.RunOnUi(action);
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        /// <summary>The options menu is created again: at once if the activity is resumed, else when it is shown next.</summary>
        public void InvalidateOptionsMenu()
        {
            Menu = null;
            if (Resumed)
            {
                ActivityThread.CreateMenu(this);
            }
        }

        public MenuInflater MenuInflater
        {
            get { return new MenuInflater(this); }
        }

        public virtual bool OnCreateOptionsMenu(IMenu menu)
        {
            return true;
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item)
        {
            return false;
        }

        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnRestart() { }
        protected internal virtual void OnStart() { }
        protected internal virtual void OnResume() { }
        protected internal virtual void OnPause() { }
        protected internal virtual void OnStop() { }
        protected internal virtual void OnDestroy() { }
        protected internal virtual void OnNewIntent(Intent intent) { }

        /// <summary>Called only when the user leaves the app (ActivityThread.Minimize): in-app navigation does not count.</summary>
        protected internal virtual void OnUserLeaveHint() { }
    }

    public class Application : ContextWrapper
    {
        /// <summary>The application object, once ActivityThread.Start has created it.</summary>
        public static Context Context { get; internal set; }

        public virtual void OnCreate()
        {
        }
    }

    public abstract class Service : ContextWrapper
    {
        public virtual void OnCreate()
        {
        }
    }

    public abstract class IntentService : Service
    {
        protected IntentService()
        {
        }

        /// <summary>
        /// The name is ignored in this stub; in Android it names the worker thread.
        /// </summary>
        protected IntentService(string name)
        {
        }

        protected abstract void OnHandleIntent(Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
        public Type ParentActivity { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ServiceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public string Value { get; set; }
    }

    /// <summary>Showing a dialog lists it in ActivityThread.Dialogs until it is dismissed or its activity is destroyed.</summary>
    public class Dialog : Java.Lang.Object
    {
        internal bool Cancelable = true;

        public Dialog(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public bool IsShowing { get; private set; }

        public void SetCancelable(bool flag)
        {
            Cancelable = flag;
        }

        public virtual void Show()
        {
            if (!IsShowing)
            {
                IsShowing = true;
                ActivityThread.ShowDialog(this, true);
            }
        }

        public virtual void Dismiss()
        {
            if (IsShowing)
            {
                IsShowing = false;
                ActivityThread.ShowDialog(this, false);
            }
        }

        /// <summary>
        /// This only dismisses here; Android also calls the dialog's cancel listener.
        /// </summary>
        public virtual void Cancel()
        {
            Dismiss();
        }
    }

    public class Notification : Java.Lang.Object
    {
        public PendingIntent ContentIntent { get; set; }

        // Stand-in only: what the builder was given and the id it was posted under.
        public int Id { get; internal set; }
        public string Title { get; internal set; }
        public string Text { get; internal set; }
    }

    /// <summary>Posting a notification lists it in ActivityThread.Notifications (replacing one with the same id).</summary>
    public class NotificationManager : Java.Lang.Object
    {
        internal static readonly NotificationManager Instance = new NotificationManager();

        public void Notify(int id, Notification notification)
        {
            notification.Id = id;
            ActivityThread.AddNotification(notification);
        }

        public void CancelAll()
        {
            ActivityThread.CancelNotifications();
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 0x08000000,
    }

    /// <summary>A task stack of intents (from TaskStackBuilder); Send() clears the task and starts them.</summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        internal readonly Intent[] Intents;
        private readonly Context broadcastContext;

        internal PendingIntent(Intent[] intents, Context broadcastContext = null)
        {
            Intents = intents;
            this.broadcastContext = broadcastContext;
        }

        /// <summary>
        /// The request code and flags are ignored in this stub. In Android they decide whether an
        /// existing pending intent is reused and whether its extras are replaced.
        /// </summary>
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent(new[] { intent }, context);
        }

        /// <summary>A broadcast to the receiver the intent names, on the UI thread, with the extras filled in.</summary>
        internal void SendBroadcast(Intent fillIn)
        {
            var intent = fillIn.SetClass(broadcastContext, Intents[0].ComponentType);
            ActivityThread.Post(() => ((BroadcastReceiver)Activator.CreateInstance(intent.ComponentType)).OnReceive(broadcastContext, intent));
        }

        public void Send()
        {
            ActivityThread.Post(ActivityThread.FinishAll);
            foreach (var intent in Intents)
            {
                ActivityThread.StartActivity(intent);
            }
        }
    }
}
