// Stands in for android.telephony.TelephonyManager of Xamarin's Mono.Android. The stand-in device
// has no phone radio, so it has no device id (null, as on Android).
using Android.Runtime;

namespace Android.Telephony
{
	[Register("android/telephony/TelephonyManager")]
	public class TelephonyManager : Java.Lang.Object
	{
		public string DeviceId
		{
			get { return null; }
		}
	}
}
