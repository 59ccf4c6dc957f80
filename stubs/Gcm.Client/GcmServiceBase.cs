// Stands in for Gcm.Client's GcmServiceBase and GcmBroadcastReceiverBase: the app's push service
// and the receiver that would hand it GCM's intents. No GCM intent comes on this device.
using Android.Content;

namespace Gcm.Client
{
	public abstract class GcmServiceBase : Java.Lang.Object
	{
		/// <summary>
		/// The senders whose messages the service takes; none reaches it here.
		/// </summary>
		protected GcmServiceBase(params string[] senderIds)
		{
		}

		protected abstract void OnMessage(Context context, Intent intent);
		protected abstract void OnRegistered(Context context, string registrationId);
		protected abstract void OnUnRegistered(Context context, string registrationId);
		protected abstract void OnError(Context context, string errorId);

		/// <summary>
		/// True lets the registration be retried later.
		/// </summary>
		protected virtual bool OnRecoverableError(Context context, string errorId)
		{
			return true;
		}
	}

	public abstract class GcmBroadcastReceiverBase<TService> : Java.Lang.Object where TService : GcmServiceBase
	{
	}
}
