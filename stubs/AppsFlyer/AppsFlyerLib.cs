// Stands in for com.appsflyer.AppsFlyerLib of the AppsFlyer SDK (install tracking). There is no
// attribution server here: what the app tracks is logged, the device keeps its AppsFlyer id in the
// app's preferences as the SDK keeps it, and a conversion listener hears that no conversion data came.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;

namespace Com.Appsflyer
{
	public static class AppsFlyerLib
	{
		private const string PreferencesName = "appsflyer-data";
		private const string UidKey = "AF_INSTALLATION";

		private static string _devKey;

		public static void SetAppsFlyerKey(string key)
		{
			_devKey = key;
		}

		/// <summary>
		/// Reports this launch; without the key set first the SDK sends nothing.
		/// </summary>
		public static void SendTracking(Context context)
		{
			Log(_devKey == null ? "no dev key set, launch not tracked" : "launch tracked");
		}

		/// <summary>
		/// The id made on first use: the time in milliseconds and a random number, kept for later runs.
		/// </summary>
		public static string GetAppsFlyerUID(Context context)
		{
			var preferences = context.GetSharedPreferences(PreferencesName, FileCreationMode.Private);
			var uid = preferences.GetString(UidKey, null);
			if (uid == null)
			{
				uid = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + "-" + (ulong)new Random().NextInt64();
				preferences.Edit().PutString(UidKey, uid).Commit();
			}
			return uid;
		}

		/// <summary>
		/// No attribution server answers, so the listener hears of the failure, as the SDK reports it.
		/// </summary>
		public static void RegisterConversionListener(Context context, IAppsFlyerConversionListener listener)
		{
			Log("conversion listener registered; no attribution server");
			listener.OnInstallConversionFailure("No attribution server");
		}

		public static void TrackEvent(Context context, string eventName, IDictionary<string, Java.Lang.Object> eventValues)
		{
			var values = eventValues == null ? string.Empty
				: string.Join(", ", eventValues.Select(kv => kv.Key + "=" + kv.Value));
			Log("event " + eventName + " {" + values + "}");
		}

		private static void Log(string message)
		{
			Console.Error.WriteLine("AppsFlyer: " + message);
		}
	}
}
