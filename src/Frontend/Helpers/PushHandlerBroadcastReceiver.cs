/*
 * Receives the C2DM/GCM receive, registration and retry broadcasts, only from senders holding the
 * C2DM SEND permission, and lets the PushSharp base pass them to PushHandlerService.
 */
using Android.App;
using Android.Content;
using PushSharp.Client;

namespace Frontend.Helpers
{
    [BroadcastReceiver(Permission = "com.google.android.c2dm.permission.SEND")]
    [IntentFilter(new[] { "com.google.android.c2dm.intent.RECEIVE" }, Categories = new[] { "ru.syvetor.partner.RUtelsato" })]
    [IntentFilter(new[] { "com.google.android.c2dm.intent.REGISTRATION" }, Categories = new[] { "ru.syvetor.partner.RUtelsato" })]
    [IntentFilter(new[] { "com.google.android.gcm.intent.RETRY" }, Categories = new[] { "ru.syvetor.partner.RUtelsato" })]
    public class PushHandlerBroadcastReceiver : PushHandlerBroadcastReceiverBase<PushHandlerService>
    {
        // Read by the PushHandlerService constructor, so both classes work with the same sender
        // IDs.
        public static string[] SENDER_IDS = new[] { "YOUR_GCM_SENDER_ID" };
        public const string TAG = "PushSharp-GCM";
    }
}
