/*
 * Wraps the AppsFlyer library for install attribution and event tracking. The constructor sets the
 * dev key, sends tracking and stores the AppsFlyer UID. TrackAppLaunch registers this object as
 * the conversion listener, and the library's callback then fills the installation info that
 * GetInstallationInfo returns. Until a conversion callback arrives, InstallationInfoIsReady is
 * false and GetInstallationInfo returns null.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Java.Lang;
using BelviRen.Social.Services;
using BelviRen.Social.Services.AppsFlyerService.Events;

namespace BelviRen.Android.Common
{
    public class AndroidAppsFlyerService : Object, IAppsFlyerService, Com.Appsflyer.IAppsFlyerConversionListener
    {
        private readonly string _uid;
        private InstallationInfo _installInfo;
        private readonly Context _context;

        public AndroidAppsFlyerService(Context context, string appsFlyerDevKey)
        {
            _context = context;
            Com.Appsflyer.AppsFlyerLib.SetAppsFlyerKey(appsFlyerDevKey);
            Com.Appsflyer.AppsFlyerLib.SendTracking(context);
            _uid = Com.Appsflyer.AppsFlyerLib.GetAppsFlyerUID(context);
        }

        /// <summary>
        /// Constructor used by the Java bridge to wrap an existing Java object. It leaves the UID,
        /// context and installation info unset.
        /// </summary>
        public AndroidAppsFlyerService(System.IntPtr javaReference, JniHandleOwnership jniHandleOwnership)
            : base(javaReference, jniHandleOwnership)
        {
        }

        public InstallationInfo GetInstallationInfo()
        {
            return _installInfo;
        }

        public bool InstallationInfoIsReady()
        {
            return _installInfo != null;
        }

        public void TrackAppLaunch()
        {
            // The conversion callbacks below only arrive after this registration, so installation
            // info stays unready if this is never called.
            Com.Appsflyer.AppsFlyerLib.RegisterConversionListener(_context, this);
        }

        public string AppsFlyerUid
        {
            get
            {
                return _uid;
            }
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
            var campaignName = Get(conversionData,"campaign_name");
            // Prefers the campaign key and falls back to campaign_name. For example, data with
            // only campaign_name "spring" gives Campaign "spring", and data with neither key gives
            // a null Campaign.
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
        /// Returns the value for the key, or defaultValue (null unless given) when the key is
        /// absent, so missing attribution fields become null instead of throwing.
        /// </summary>
        private string Get(IDictionary<string, string> conversionData, string key, string defaultValue = null)
        {
            string result;
            if (conversionData.TryGetValue(key, out result))
            {
                return result;
            }
            return defaultValue;
        }

        public void OnInstallConversionFailure(string msg)
        {
            // An empty info object still marks installation info as ready, so callers stop waiting
            // even when attribution failed.
            _installInfo = new InstallationInfo();
        }

        public void TrackEvent(AppsFlyerEvent evnt)
        {
            // Every tracked event gets the current user id, or an empty string when none is set,
            // added to its values before conversion.
            evnt.Values.Add("userId", UserInfoHolder.UserId ?? string.Empty);
            // AsJavaPair turns each value into a Java string through ToString, so the Java library
            // receives a string-keyed map of Java objects.
            var values = evnt.Values.Select(kv => kv.AsJavaPair()).ToDictionary(kv => kv.Key, kv => kv.Value);
            Com.Appsflyer.AppsFlyerLib.TrackEvent(_context, evnt.EventName, values);
        }
    }

    static class TypeEx
    {
        public static KeyValuePair<string, Object> AsJavaPair<T>(this KeyValuePair<string, T> self)
        {
            return new KeyValuePair<string, Object>(self.Key, new Java.Lang.String(self.Value.ToString()));
        }
    }
}
