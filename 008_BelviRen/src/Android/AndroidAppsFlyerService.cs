/*
 * Adapts the AppsFlyer Android SDK to the shared IAppsFlyerService interface. The constructor sets
 * the dev key, starts tracking and reads the device's AppsFlyer UID. TrackAppLaunch registers this
 * object as the conversion listener, and the SDK then calls back with install conversion data,
 * which is copied into an InstallationInfo. Until one of the two install callbacks has run,
 * GetInstallationInfo returns null and InstallationInfoIsReady reports false. TrackEvent adds the
 * user id to each event and converts its values to Java strings before sending.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.Content;
using Android.Runtime;

using Com.Appsflyer;

using BelviRen.Annotations;

using BelviRen.Social.Services;
using BelviRen.Social.Services.AppsFlyerService.Events;

namespace BelviRen.Android
{
	public class AndroidAppsFlyerService : Java.Lang.Object, IAppsFlyerService, IAppsFlyerConversionListener
	{
	    private readonly string _uid;
		private InstallationInfo _installInfo;
		private readonly Context _context;

		public AndroidAppsFlyerService(Context context, string appsFlyerDevKey)
		{
		    _context = context;
		    AppsFlyerLib.SetAppsFlyerKey(appsFlyerDevKey);
			AppsFlyerLib.SendTracking(context);
		    _uid = AppsFlyerLib.GetAppsFlyerUID(context);
		}

		/// <summary>
		/// Used by the Xamarin runtime to wrap an existing Java object; it leaves _uid and _context
		/// unset.
		/// </summary>
		public AndroidAppsFlyerService(IntPtr javaReference, JniHandleOwnership jniHandleOwnership)
			: base(javaReference, jniHandleOwnership)
		{
		}

		public InstallationInfo GetInstallationInfo()
		{
			return _installInfo;
		}

		/// <summary>
		/// This also becomes true after a conversion failure, which stores an InstallationInfo with
		/// every field null.
		/// </summary>
		public bool InstallationInfoIsReady()
		{
			return _installInfo != null;
		}

	    public void TrackAppLaunch()
	    {
	        AppsFlyerLib.RegisterConversionListener(_context, this);
	    }

	    public string AppsFlyerUid
	    {
	        get { return _uid; }
	    }

	    public void OnAppOpenAttribution(IDictionary<string, string> p)
        {
        }

	    public void OnAttributionFailure(string p0)
	    {
	    }

        public void OnInstallConversionDataLoaded(IDictionary<string, string> conversionData)
		{
			_installInfo = new InstallationInfo();

			_installInfo.AfStatus = Get(conversionData, "af_status");
			_installInfo.AfMessage = Get(conversionData, "af_message");
			_installInfo.MediaSource = Get(conversionData, "media_source");

		    var campaign = Get(conversionData, "campaign");
		    var campaignName = Get(conversionData, "campaign_name");

		    // Prefers "campaign" and falls back to "campaign_name" only when the first key is
		    // absent, so data holding just campaign_name "spring" gives Campaign "spring".
		    _installInfo.Campaign = campaign ?? campaignName;
            
			_installInfo.ClickId = Get(conversionData, "clickid");

			_installInfo.AfSiteid = Get(conversionData, "af_siteid");
			_installInfo.AfSub1 = Get(conversionData, "af_sub1");
			_installInfo.AfSub2 = Get(conversionData, "af_sub2");
			_installInfo.AfSub3 = Get(conversionData, "af_sub3");
			_installInfo.AfSub4 = Get(conversionData, "af_sub4");
			_installInfo.AfSub5 = Get(conversionData, "af_sub5");

			_installInfo.ClickTime = Get(conversionData, "click_time");
			_installInfo.InstallTime = Get(conversionData, "install_time");

			_installInfo.Agency = Get(conversionData, "agency");
			_installInfo.IsFb = Get(conversionData, "is_fb");
			
			_installInfo.Adgroup = Get(conversionData, "adgroup_name");
			_installInfo.AdgroupId = Get(conversionData, "adgroup_id");
			
			_installInfo.CampaignId = Get(conversionData, "campaign_id");

			_installInfo.Adset = Get(conversionData, "adset_name");
			_installInfo.AdsetId = Get(conversionData, "adset_id");

			_installInfo.AdId = Get(conversionData, "ad_id");
        }

	    /// <summary>
	    /// Uses TryGetValue so that a missing key returns defaultValue, which is null unless a
	    /// value is passed, instead of throwing as the indexer would.
	    /// </summary>
	    private string Get(IDictionary<string, string> conversionData, string key, string defaultValue = null)
	    {
	        string value;
	        if (conversionData.TryGetValue(key, out value))
	        {
	            return value;
	        }
	        return defaultValue;
	    }

	    public void OnInstallConversionFailure(string msg)
		{
			// Stores a blank info so readiness checks still turn true when the SDK reports
			// failure.
			_installInfo = new InstallationInfo();
		}

		public void TrackEvent(AppsFlyerEvent evnt)
		{
            // This changes the caller's event dictionary, and an unknown user is sent as an empty
            // string.
            evnt.Values.Add("userId", UserInfoHolder.UserId ?? String.Empty);
            // The SDK takes Java objects, so each value is replaced by its text wrapped in a Java
            // string.
            var values = evnt.Values
                .Select(kv => kv.AsJavaPair())
				.ToDictionary(kv => kv.Key, kv => kv.Value);

			AppsFlyerLib.TrackEvent(_context, evnt.EventName, values);
		}
	}

    internal static class TypeEx
    {
        public static KeyValuePair<string, Java.Lang.Object> AsJavaPair<T>(this KeyValuePair<string, T> self)
        {
            // Every value becomes text via ToString, so the int 5 is sent as "5".
            return new KeyValuePair<string, Java.Lang.Object>(self.Key, new Java.Lang.String((self.Value.ToString())));
        }
    }
}
