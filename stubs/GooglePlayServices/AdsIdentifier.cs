// Stands in for com.google.android.gms.ads.identifier.AdvertisingIdClient of Google Play services.
// The advertising id comes from Play services, which this device has not: asking for it throws, as
// it does on such a device.
using Android.Content;
using Android.Gms.Common;

namespace Android.Gms.Ads.Identifier
{
	public static class AdvertisingIdClient
	{
		public static Info GetAdvertisingIdInfo(Context context)
		{
			throw new GooglePlayServicesNotAvailableException(ConnectionResult.ServiceMissing);
		}

		public sealed class Info : Java.Lang.Object
		{
			public string Id { get; private set; }
		}
	}
}
