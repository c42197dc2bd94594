// Stand-in for PushSharp.Client (the PushSharp client for Mono for Android: GCM registration and messages), and for
// Google Cloud Messaging on the device, which the device stand-in drives through Gcm.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;

namespace PushSharp.Client
{
    /// <summary>Hands every GCM broadcast to a new TPushHandlerService.</summary>
    public abstract class PushHandlerBroadcastReceiverBase<TPushHandlerService> : BroadcastReceiver
        where TPushHandlerService : PushHandlerServiceBase, new()
    {
        public override void OnReceive(Context context, Intent intent)
        {
            var service = new TPushHandlerService();
            service.OnCreate();
            service.Handle(context, intent);
        }
    }

    public abstract class PushHandlerServiceBase : IntentService
    {
        private Context context;

        protected PushHandlerServiceBase(params string[] senderIds)
            : base("GCMIntentService-" + string.Join(",", senderIds))
        {
        }

        protected abstract void OnRegistered(Context context, string registrationId);

        protected abstract void OnUnRegistered(Context context, string registrationId);

        protected abstract void OnMessage(Context context, Intent intent);

        protected abstract void OnError(Context context, string errorId);

        /// <summary>True: GCM retries the registration later.</summary>
        protected virtual bool OnRecoverableError(Context context, string errorId)
        {
            return true;
        }

        internal void Handle(Context context, Intent intent)
        {
            this.context = context;
            OnHandleIntent(intent);
        }

        protected override void OnHandleIntent(Intent intent)
        {
            if (intent.Action == Gcm.RegistrationAction)
            {
                OnRegistered(context, intent.GetStringExtra(Gcm.RegistrationIdExtra));
            }
            else if (intent.Action == Gcm.ReceiveAction)
            {
                OnMessage(context, intent);
            }
        }
    }

    public static class PushClient
    {
        /// <summary>Registers the app: its registration id is generated on the first call and kept for the install.</summary>
        public static void Register(Context context, params string[] senderIds)
        {
            var prefs = context.GetSharedPreferences("com.google.android.gcm", FileCreationMode.Private);
            var registrationId = prefs.GetString("regId", null);
            if (registrationId == null)
            {
                registrationId = "APA91b" + Guid.NewGuid().ToString("N");
                prefs.Edit().PutString("regId", registrationId).Commit();
            }
            Gcm.Broadcast(context, new Intent(Gcm.RegistrationAction).PutExtra(Gcm.RegistrationIdExtra, registrationId));
        }
    }

    /// <summary>
    /// Google Cloud Messaging on this device (no PushSharp counterpart): broadcasts to the app receiver whose intent
    /// filter names the action. Runs on the caller's thread, as the IntentService's worker would.
    /// </summary>
    public static class Gcm
    {
        internal const string RegistrationAction = "com.google.android.c2dm.intent.REGISTRATION";
        internal const string ReceiveAction = "com.google.android.c2dm.intent.RECEIVE";
        internal const string RegistrationIdExtra = "registration_id";

        /// <summary>Delivers a push message whose data are the given extras.</summary>
        public static void Send(Context context, IDictionary<string, string> extras)
        {
            var intent = new Intent(ReceiveAction);
            foreach (var extra in extras)
            {
                intent.PutExtra(extra.Key, extra.Value);
            }
            Broadcast(context, intent);
        }

        internal static void Broadcast(Context context, Intent intent)
        {
            var receiver = context.GetType().Assembly.GetTypes().Single(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && !t.IsAbstract
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action)));
            ((BroadcastReceiver)Activator.CreateInstance(receiver)).OnReceive(context, intent);
        }
    }
}
