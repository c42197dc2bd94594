// Stand-in for the Android platform (Mono.Android): the host API, which has no Android counterpart. One UI thread
// with a work queue; the activity back stack and lifecycle; what the app showed (dialogs, toasts, notifications,
// intents for other apps). The device stand-in and the tests drive the platform through it. Draws nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.Support.V4.App;
using Android.Views;

namespace Android.App
{
    /// <summary>
    /// Callers on other threads hand work to one background thread through Post, and most public
    /// members then block in RunOnMainSync and WaitForIdle until that work is done. The thread
    /// starts on the first Post and ends when Stop sets stopping and the queue is empty. Launch and
    /// Destroy keep the back stack and the Started and Resumed flags in step, calling the lifecycle
    /// methods in between.
    /// </summary>
    public static class ActivityThread
    {
        private static readonly object Gate = new object();
        private static readonly Queue<Action> Queue = new Queue<Action>();
        private static readonly List<Activity> Stack = new List<Activity>();
        private static readonly List<Dialog> ShowingDialogs = new List<Dialog>();
        private static readonly List<string> ShownToasts = new List<string>();
        private static readonly List<Notification> PostedNotifications = new List<Notification>();
        private static readonly List<Intent> OtherAppIntents = new List<Intent>();
        private static Thread thread;
        private static bool stopping;
        private static bool busy;
        private static Exception crash;

        internal static Assembly AppAssembly;

        /// <summary>Creates the application (sets Application.Context, calls OnCreate) and starts the launcher activity with ActionMain.</summary>
        public static void Start(Type applicationType, Type launcherActivityType)
        {
            lock (Gate)
            {
                ShowingDialogs.Clear();
                ShownToasts.Clear();
                PostedNotifications.Clear();
                OtherAppIntents.Clear();
                crash = null;
                AppAssembly = launcherActivityType.Assembly;
            }
            RunOnMainSync(() =>
            {
                var application = (Application)Activator.CreateInstance(applicationType ?? typeof(Application));
                Application.Context = application;
                application.OnCreate();
                var intent = new Intent(application, launcherActivityType) { Action = Intent.ActionMain };
                application.StartActivity(intent.AddFlags(ActivityFlags.NewTask));
            });
            WaitForIdle();
        }

        /// <summary>Runs the action on the UI thread and waits for it; its exception is rethrown here.</summary>
        public static void RunOnMainSync(Action action)
        {
            if (Thread.CurrentThread == thread)
            {
                action();
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        public static T RunOnMainSync<T>(Func<T> func)
        {
            T result = default;
            RunOnMainSync(() => { result = func(); });
            return result;
        }

        /// <summary>Waits until the UI queue is empty and its last action has ended; an exception that escaped work on the UI thread (a crash) is rethrown here.</summary>
        public static void WaitForIdle()
        {
            lock (Gate)
            {
                while (Thread.CurrentThread != thread && thread != null && (Queue.Count > 0 || busy))
                {
                    Monitor.Wait(Gate);
                }
                var error = crash;
                crash = null;
                if (error != null)
                {
                    ExceptionDispatchInfo.Capture(error).Throw();
                }
            }
        }

        public static Activity CurrentActivity
        {
            get { lock (Gate) return Stack.LastOrDefault(); }
        }

        /// <summary>Stand-in only: the views that the activity's options menu shows in its action bar.</summary>
        public static IEnumerable<View> ActionViews(Activity activity)
        {
            return (activity.Menu as Menu)?.ActionViews ?? new View[0];
        }

        /// <summary>The back stack, bottom first.</summary>
        public static IReadOnlyList<Activity> Activities
        {
            get { lock (Gate) return Stack.ToArray(); }
        }

        public static IReadOnlyList<Dialog> Dialogs
        {
            get { lock (Gate) return ShowingDialogs.ToArray(); }
        }

        public static IReadOnlyList<string> Toasts
        {
            get { lock (Gate) return ShownToasts.ToArray(); }
        }

        public static IReadOnlyList<Notification> Notifications
        {
            get { lock (Gate) return PostedNotifications.ToArray(); }
        }

        /// <summary>Intents that named no activity of the app (a URL to view, text to send, ...).</summary>
        public static IReadOnlyList<Intent> ExternalIntents
        {
            get { lock (Gate) return OtherAppIntents.ToArray(); }
        }

        /// <summary>The back key: cancels the top dialog if it is cancelable (a non-cancelable one ignores it), else OnBackPressed.</summary>
        public static void PressBack()
        {
            RunOnMainSync(() =>
            {
                var dialog = Dialogs.LastOrDefault();
                if (dialog != null)
                {
                    if (dialog.Cancelable)
                    {
                        dialog.Cancel();
                    }
                    return;
                }
                CurrentActivity?.OnBackPressed();
            });
            WaitForIdle();
        }

        /// <summary>The action bar's home (up) button: OnOptionsItemSelected with Android.Resource.Id.Home.</summary>
        public static void PressHome()
        {
            RunOnMainSync(() =>
            {
                var activity = CurrentActivity;
                if (activity != null)
                {
                    CreateMenu(activity);
                    activity.OnOptionsItemSelected(activity.Menu.FindItem(Android.Resource.Id.Home));
                }
            });
            WaitForIdle();
        }

        /// <summary>Stand-in only: the Home key: the top activity gets OnUserLeaveHint, OnPause and OnStop.</summary>
        public static void Minimize()
        {
            RunOnMainSync(() =>
            {
                var activity = CurrentActivity;
                if (activity != null)
                {
                    activity.OnUserLeaveHint();
                    if (activity.Resumed)
                    {
                        activity.Resumed = false;
                        activity.OnPause();
                    }
                    if (activity.Started)
                    {
                        activity.Started = false;
                        activity.OnStop();
                    }
                }
            });
            WaitForIdle();
        }

        /// <summary>Stand-in only: the app brought back from the recent apps: the top activity gets OnRestart, OnStart and OnResume.</summary>
        public static void Resume()
        {
            RunOnMainSync(() =>
            {
                var activity = CurrentActivity;
                if (activity != null && !activity.Started && !activity.Finishing)
                {
                    activity.OnRestart();
                    Show(activity);
                }
            });
            WaitForIdle();
        }

        /// <summary>Finishes every activity and ends the UI thread.</summary>
        public static void Stop()
        {
            RunOnMainSync(FinishAll);
            Thread ended;
            lock (Gate)
            {
                ended = thread;
                stopping = true;
                Monitor.PulseAll(Gate);
            }
            if (ended != Thread.CurrentThread)
            {
                ended?.Join();
            }
            lock (Gate)
            {
                stopping = false;
                ShowingDialogs.Clear();
            }
        }

        internal static void Post(Action action)
        {
            lock (Gate)
            {
                Queue.Enqueue(action);
                if (thread == null)
                {
                    thread = new Thread(Loop) { IsBackground = true, Name = "main" };
                    thread.Start();
                }
                Monitor.PulseAll(Gate);
            }
        }

        internal static void RunOnUi(Action action)
        {
            if (Thread.CurrentThread == thread)
            {
                action();
            }
            else
            {
                Post(action);
            }
        }

        private static void Loop()
        {
            while (true)
            {
                Action action;
                lock (Gate)
                {
                    while (Queue.Count == 0 && !stopping)
                    {
                        Monitor.Wait(Gate);
                    }
                    if (Queue.Count == 0)
                    {
                        thread = null;
                        return;
                    }
                    action = Queue.Dequeue();
                    busy = true;
                }
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // Unlike Android, where an uncaught exception on the main thread ends the
                    // process, the loop logs it, keeps only the first one in crash and carries on
                    // with the queue; WaitForIdle rethrows it later.
                    Console.Error.WriteLine("FATAL EXCEPTION on the UI thread: " + e);
                    lock (Gate)
                    {
                        crash ??= e;
                    }
                }
                lock (Gate)
                {
                    busy = false;
                    Monitor.PulseAll(Gate);
                }
            }
        }

        internal static void AddToast(string text)
        {
            lock (Gate) ShownToasts.Add(text);
        }

        internal static void ShowDialog(Dialog dialog, bool showing)
        {
            lock (Gate)
            {
                ShowingDialogs.Remove(dialog);
                if (showing)
                {
                    ShowingDialogs.Add(dialog);
                }
            }
        }

        internal static void AddNotification(Notification notification)
        {
            lock (Gate)
            {
                PostedNotifications.RemoveAll(n => n.Id == notification.Id);
                PostedNotifications.Add(notification);
            }
        }

        internal static void CancelNotifications()
        {
            lock (Gate)
            {
                PostedNotifications.Clear();
            }
        }

        internal static void StartActivity(Intent intent)
        {
            Post(() => Launch(intent));
        }

        internal static void FinishAll()
        {
            foreach (var activity in Activities.Reverse())
            {
                Destroy(activity, false);
            }
        }

        private static T AttributeOf<T>(Type type) where T : Attribute
        {
            return type.GetCustomAttribute<T>(false);
        }

        // Android's order: the old top pauses, the new one is created, started and resumed, then the old one stops.
        private static void Launch(Intent intent)
        {
            var type = intent.ComponentType;
            if (type == null || !typeof(Activity).IsAssignableFrom(type))
            {
                lock (Gate) OtherAppIntents.Add(intent);
                return;
            }
            var singleTop = AttributeOf<ActivityAttribute>(type)?.LaunchMode == LaunchMode.SingleTop || intent.Flags.HasFlag(ActivityFlags.SingleTop);
            var existing = Activities.LastOrDefault(a => a.GetType() == type && !a.Finishing);
            if (intent.Flags.HasFlag(ActivityFlags.ClearTop) && existing != null)
            {
                foreach (var above in Activities.SkipWhile(a => a != existing).Skip(1).Reverse())
                {
                    Destroy(above, false);
                }
                if (singleTop)
                {
                    Deliver(existing, intent);
                    return;
                }
                Destroy(existing, false);
            }
            else if (singleTop && existing != null && existing == CurrentActivity)
            {
                Deliver(existing, intent);
                return;
            }
            var previous = CurrentActivity;
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            if (previous != null && previous.Resumed)
            {
                previous.Resumed = false;
                previous.OnPause();
            }
            lock (Gate) Stack.Add(activity);
            activity.OnCreate(null);
            Show(activity);
            if (previous != null && !activity.Finishing)
            {
                if (previous.Started)
                {
                    previous.Started = false;
                    previous.OnStop();
                }
                if (AttributeOf<ActivityAttribute>(previous.GetType())?.NoHistory == true)
                {
                    Destroy(previous, false);
                }
            }
        }

        private static void Deliver(Activity activity, Intent intent)
        {
            if (activity.Resumed)
            {
                activity.Resumed = false;
                activity.OnPause();
            }
            activity.OnNewIntent(intent);
            Show(activity);
        }

        private static void Show(Activity activity)
        {
            // A stopped activity brought back here gets OnStart without OnRestart first. Android
            // calls onRestart before onStart in that case, for example for the activity below a
            // finished one or for one reached by clear-top with an intent delivered. Only Resume
            // calls OnRestart itself.
            if (!activity.Started && !activity.Finishing)
            {
                activity.Started = true;
                activity.OnStart();
            }
            if (!activity.Resumed && !activity.Finishing)
            {
                activity.Resumed = true;
                activity.OnResume();
                (activity as FragmentActivity)?.SupportFragmentManager.Resume();
                CreateMenu(activity);
            }
        }

        internal static void CreateMenu(Activity activity)
        {
            if (activity.Menu == null)
            {
                activity.Menu = new Menu();
                activity.OnCreateOptionsMenu(activity.Menu);
            }
        }

        /// <summary>Pause, stop and destroy; if it was on top and resumeBelow, the activity below is started and resumed.</summary>
        internal static void Destroy(Activity activity, bool resumeBelow)
        {
            if (activity.Destroyed)
            {
                return;
            }
            activity.Finishing = true;
            var below = Activities.TakeWhile(a => a != activity).LastOrDefault();
            var wasTop = activity == CurrentActivity;
            if (activity.Resumed)
            {
                activity.Resumed = false;
                activity.OnPause();
            }
            if (wasTop && resumeBelow && below != null)
            {
                Show(below);
            }
            if (activity.Started)
            {
                activity.Started = false;
                activity.OnStop();
            }
            activity.Destroyed = true;
            lock (Gate)
            {
                Stack.Remove(activity);
            }
            activity.OnDestroy();
            foreach (var dialog in Dialogs.Where(d => d.Context == activity))
            {
                dialog.Dismiss();
            }
        }
    }
}
