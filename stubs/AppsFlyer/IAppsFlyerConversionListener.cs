// Stands in for com.appsflyer.AppsFlyerConversionListener of the AppsFlyer SDK: the callbacks that
// hand the app its install attribution.
using System.Collections.Generic;
using Android.Runtime;

namespace Com.Appsflyer
{
	[Register("com/appsflyer/AppsFlyerConversionListener")]
	public interface IAppsFlyerConversionListener : IJavaObject
	{
		void OnAppOpenAttribution(IDictionary<string, string> p0);
		void OnAttributionFailure(string p0);
		void OnInstallConversionDataLoaded(IDictionary<string, string> p0);
		void OnInstallConversionFailure(string p0);
	}
}
