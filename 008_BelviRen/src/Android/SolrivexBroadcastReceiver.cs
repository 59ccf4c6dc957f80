/*
 * Declares the manifest-registered receiver for GCM receive, registration and retry intents and
 * for device boot; GcmBroadcastReceiverBase hands each one on to SolrivexGcmService.
 */
using Android.App;
using Android.Content;
using Gcm.Client;

namespace BelviRen.Android
{
    /// <summary>
    /// Only senders holding the C2DM SEND permission can deliver broadcasts to this receiver.
    /// </summary>
    [BroadcastReceiver(Permission = "com.google.android.c2dm.permission.SEND")]
    [IntentFilter(new[] { "android.intent.action.BOOT_COMPLETED" })]
    [IntentFilter(new[] { "com.google.android.c2dm.intent.RECEIVE" }, Categories = new[] { "@PACKAGE_NAME@" })]
    [IntentFilter(new[] { "com.google.android.c2dm.intent.REGISTRATION" }, Categories = new[] { "@PACKAGE_NAME@" })]
    [IntentFilter(new[] { "com.google.android.gcm.intent.RETRY" }, Categories = new[] { "@PACKAGE_NAME@" })]
    public class SolrivexBroadcastReceiver : GcmBroadcastReceiverBase<SolrivexGcmService>
    {
        private const string TAG = "SolrivexHandlerBroadcastReceiver-GCM";
    }
}
