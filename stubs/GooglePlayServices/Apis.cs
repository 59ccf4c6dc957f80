// Stands in for com.google.android.gms.common.api of Google Play services: the API client and its
// builder. Without Play services on this device, a connect reports ServiceMissing to the client's
// failure listener and the client stays unconnected.
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Gms.Common;

namespace Android.Gms.Common.Apis
{
	[Register("com/google/android/gms/common/api/GoogleApiClient")]
	public interface IGoogleApiClient : IJavaObject
	{
		bool IsConnected { get; }
		void Connect();
		void Disconnect();
	}

	[Register("com/google/android/gms/common/api/GoogleApiClient$ConnectionCallbacks")]
	public interface IGoogleApiClientConnectionCallbacks : IJavaObject
	{
		void OnConnected(Bundle connectionHint);
		void OnConnectionSuspended(int cause);
	}

	[Register("com/google/android/gms/common/api/GoogleApiClient$OnConnectionFailedListener")]
	public interface IGoogleApiClientOnConnectionFailedListener : IJavaObject
	{
		void OnConnectionFailed(ConnectionResult result);
	}

	[Register("com/google/android/gms/common/api/Api")]
	public sealed class Api : Java.Lang.Object
	{
		[Register("com/google/android/gms/common/api/Api$ApiOptions$HasOptions")]
		public interface IApiOptionsHasOptions : IJavaObject
		{
		}
	}

	[Register("com/google/android/gms/common/api/Scope")]
	public sealed class Scope : Java.Lang.Object
	{
	}

	[Register("com/google/android/gms/common/api/GoogleApiClient$Builder")]
	public sealed class GoogleApiClientBuilder : Java.Lang.Object
	{
		private readonly IGoogleApiClientOnConnectionFailedListener _failedListener;

		public GoogleApiClientBuilder(Context context, IGoogleApiClientConnectionCallbacks connectedListener,
			IGoogleApiClientOnConnectionFailedListener connectionFailedListener)
		{
			_failedListener = connectionFailedListener;
		}

		public GoogleApiClientBuilder AddApi(Api api, Api.IApiOptionsHasOptions options)
		{
			return this;
		}

		public GoogleApiClientBuilder AddScope(Scope scope)
		{
			return this;
		}

		public IGoogleApiClient Build()
		{
			return new Client(_failedListener);
		}

		private sealed class Client : Java.Lang.Object, IGoogleApiClient
		{
			private readonly IGoogleApiClientOnConnectionFailedListener _failedListener;

			public Client(IGoogleApiClientOnConnectionFailedListener failedListener)
			{
				_failedListener = failedListener;
			}

			public bool IsConnected
			{
				// Fixed false in this stub, so OnConnected on the callbacks given to the builder
				// is never called.
				get { return false; }
			}

			public void Connect()
			{
				// The failure listener is called synchronously, before Connect returns, unlike
				// Play services, where connect is asynchronous and the listener is called later; a
				// null listener given to the builder throws here.
				_failedListener.OnConnectionFailed(new ConnectionResult(ConnectionResult.ServiceMissing));
			}

			public void Disconnect()
			{
			}
		}
	}
}
