/*
 * Gathers device identifiers, display size, locale and app version into a DeviceAuthorizationInfo.
 * The advertising id is fetched on a background task and cached; if it comes back empty, the
 * lookup runs again on the next call. The locale language is read once in the constructor, while
 * the country is read on each call.
 */
using System.Threading.Tasks;

using Android.Telephony;

using BelviRen.Network;
using BelviRen.Social.Services;

using AndroidActivity = Android.App.Activity;

namespace BelviRen.Android
{
	public class AndroidDeviceInfoProvider : IDeviceInfoProvider
	{
		private readonly AndroidActivity _activity;
		private readonly IApplicationInfo _applicationInfo;

		private readonly string _locale;

		private string _advertiserId;

		public AndroidDeviceInfoProvider(AndroidActivity activity, IApplicationInfo applicationInfo)
		{
			_activity = activity;
			_applicationInfo = applicationInfo;

			_locale = Java.Util.Locale.Default.Language;
		}

		public async Task<DeviceAuthorizationInfo> GetDeviceInfo()
		{
			if (string.IsNullOrEmpty(_advertiserId))
				_advertiserId = await GetAdvertiserId();

			var telephonyManager = this._activity.GetSystemService(AndroidActivity.TelephonyService) as TelephonyManager;
			// If the telephony service is not available, Imei is an empty string.
			string imei = telephonyManager != null ? telephonyManager.DeviceId : string.Empty;
            
			var deviceInfo = new DeviceAuthorizationInfo
			{
				Platform = "android",
				Device = global::Android.OS.Build.Model,
				AdvertiserId = _advertiserId,
				VendorId = global::Android.OS.Build.Manufacturer,
				AndroidId = global::Android.Provider.Settings.Secure.GetString(_activity.ContentResolver, global::Android.Provider.Settings.Secure.AndroidId),
				Os = "android",
				OsVersion = global::Android.OS.Build.VERSION.Release,
				SerialNumber = global::Android.OS.Build.Serial,
				Imei = imei,
				AppVersion = _applicationInfo.AppVersion,
				Resolution = Resolution,
				UserCountry = Java.Util.Locale.Default.Country,
				Locale = _locale,
			};
			return deviceInfo;
		}

		private Task<string> GetAdvertiserId()
		{
			var tcs = new TaskCompletionSource<string>();
			// The Play services lookup runs off the calling thread, and any exception resolves the
			// task to an empty string, so awaiting it never faults.
			Task.Factory.StartNew(() =>
			{
				try
				{
					var adInfo = global::Android.Gms.Ads.Identifier.AdvertisingIdClient.GetAdvertisingIdInfo(_activity.ApplicationContext);
					tcs.TrySetResult(adInfo.Id);
				}
				catch
				{
					tcs.TrySetResult(string.Empty);
				}
			});

			return tcs.Task;
		}

		private string Resolution
		{
			get
			{
				var width = _activity.Resources.DisplayMetrics.WidthPixels;
				var height = _activity.Resources.DisplayMetrics.HeightPixels;

				// Puts the larger side first whatever the orientation, so 1080 wide by 1920 high
				// gives "1920x1080".
				if (width > height)
				{
					return string.Format("{0}x{1}", width, height);
				}
				return string.Format("{0}x{1}", height, width);
			}
		}

		public string Language
		{
			get { return _locale; }
		}
	}
}
