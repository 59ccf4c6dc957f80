/*
 * Gathers device, OS, locale and screen facts from Android APIs into the request models that the
 * social services layer uses. GetAuthorizationDeviceInfo returns the same fields as GetDeviceInfo,
 * plus the advertising id and the IMEI. The advertising id is fetched in the background once and
 * cached in _advertiserId. The language is captured once at construction, while country,
 * resolution and build values are read again on every call.
 */
using Android.Telephony;
using Java.Util;
using Android.Provider;
using BelviRen.Network;
using System;
using Android.App;
using Android.Content;
using Android.OS;
using System.Threading.Tasks;
using Android.Gms.Ads.Identifier;


namespace BelviRen.Android.Common
{
	public class AndroidDeviceInfoProvider : BelviRen.Social.Services.IDeviceInfoProvider
	{
		private readonly Activity _activity;
		private readonly BelviRen.Social.Services.IApplicationInfo _applicationInfo;
		private readonly string _locale;
		private string _advertiserId;

		public AndroidDeviceInfoProvider (Activity activity, BelviRen.Social.Services.IApplicationInfo applicationInfo)
		{
			_activity = activity;
			_applicationInfo = applicationInfo;
			_locale = Locale.Default.Language;
		}


		public async Task<DeviceAuthorizationInfo> GetAuthorizationDeviceInfo()
		{
			// An empty string from a failed lookup also counts as missing, so the advertising id
			// is requested again on the next call until one is obtained.
			if (string.IsNullOrEmpty(_advertiserId))
			{
				_advertiserId = await GetAdvertiserId();
			}

			TelephonyManager telephonyManager = _activity.GetSystemService(Context.TelephonyService) as TelephonyManager;
			// When no telephony service is available, the IMEI is sent as an empty string.
			string imei = telephonyManager != null ? telephonyManager.DeviceId: string.Empty;

			return  new DeviceAuthorizationInfo
			{
				Platform = "android",
				Device = Build.Model,
				AdvertiserId = _advertiserId,
				VendorId = Build.Manufacturer,
				AndroidId = global::Android.Provider.Settings.Secure.GetString(_activity.ContentResolver, global::Android.Provider.Settings.Secure.AndroidId),
				Os = "android",
				OsVersion = Build.VERSION.Release,
				SerialNumber = Build.Serial,
				Imei = imei,
				AppVersion = _applicationInfo.AppVersion,
				Resolution = Resolution,
				UserCountry = Locale.Default.Country,
				Locale = _locale
			};
		}

		public DeviceInfo GetDeviceInfo ()
		{	
			return  new DeviceInfo
			{
				Platform = "android",
				Device = Build.Model,
				VendorId = Build.Manufacturer,
				AndroidId = global::Android.Provider.Settings.Secure.GetString(_activity.ContentResolver, global::Android.Provider.Settings.Secure.AndroidId),
				Os = "android",
				OsVersion = Build.VERSION.Release,
				SerialNumber = Build.Serial,
				AppVersion = _applicationInfo.AppVersion,
				Resolution = Resolution,
				UserCountry = Locale.Default.Country,
				Locale = _locale
			};
		}

		public string ResPlatform
		{
			get
			{
				return "android";
			}
		}

		private Task<string> GetAdvertiserId()
		{
			// The advertising id call blocks, so it runs on a separate task; any exception
			// completes the returned task with an empty string instead of faulting it.
			var tcs = new TaskCompletionSource<string> ();

			Task.Factory.StartNew (() =>
				{
					try
					{
						var adInfo = AdvertisingIdClient.GetAdvertisingIdInfo(_activity.ApplicationContext);
						tcs.TrySetResult(adInfo.Id);
					}
					catch
					{
						//We don't throw exceptios on this step in android version to keep compatibility with previous implementation
						tcs.TrySetResult(string.Empty);
					}
				});

			return tcs.Task;
		}

		private string Resolution
		{
			get
			{
				// The larger pixel dimension is reported first, so orientation does not change the
				// result: a 1080 by 1920 portrait screen and its landscape form both give
				// "1920x1080".
				int height = _activity.Resources.DisplayMetrics.WidthPixels;
				int width = _activity.Resources.DisplayMetrics.HeightPixels;

				if (height > width) 
				{
					return string.Format ("{0}x{1}", height, width);
				}
				else 
				{
					return string.Format ("{0}x{1}", width, height);
				}
			}
		}

		public string Language
		{
			get
			{
				return _locale;
			}
		}
	}
}
