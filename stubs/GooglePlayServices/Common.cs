// Stands in for com.google.android.gms.common of Google Play services. This device has no Play
// services: the check says they are missing, and a connection fails with that result, which has no
// resolution to start.
using System;
using Android.App;
using Android.Content;
using Android.Runtime;

namespace Android.Gms.Common
{
	public static class GooglePlayServicesUtil
	{
		public static int IsGooglePlayServicesAvailable(Context context)
		{
			return ConnectionResult.ServiceMissing;
		}
	}

	[Register("com/google/android/gms/common/ConnectionResult")]
	public sealed class ConnectionResult : Java.Lang.Object
	{
		public const int Success = 0;
		public const int ServiceMissing = 1;

		private readonly int _errorCode;

		public ConnectionResult(int errorCode)
		{
			_errorCode = errorCode;
		}

		/// <summary>
		/// Missing Play services cannot be installed from here: no result has a resolution.
		/// </summary>
		public bool HasResolution
		{
			get { return false; }
		}

		public void StartResolutionForResult(Activity activity, int requestCode)
		{
			throw new InvalidOperationException("ConnectionResult " + _errorCode + " has no resolution");
		}
	}

	[Register("com/google/android/gms/common/GooglePlayServicesClient$OnConnectionFailedListener")]
	public interface IGooglePlayServicesClientOnConnectionFailedListener : IJavaObject
	{
		void OnConnectionFailed(ConnectionResult result);
	}

	[Register("com/google/android/gms/common/GooglePlayServicesNotAvailableException")]
	public sealed class GooglePlayServicesNotAvailableException : Java.Lang.Exception
	{
		public GooglePlayServicesNotAvailableException(int errorCode)
			: base("Google Play services not available: " + errorCode)
		{
		}
	}
}
