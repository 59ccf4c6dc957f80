/*
 * Defines InstallationInfo, a record of attribution strings, and an IAppsFlyerService
 * implementation that does nothing.
 */
namespace BelviRen.Social.Services {
	public class InstallationInfo {
		public string AfStatus;
		public string AfMessage;
		public string MediaSource;
		public string Campaign;
		public string ClickId;
		public string AfSiteid;
		public string AfSub1;
		public string AfSub2;
		public string AfSub3;
		public string AfSub4;
		public string AfSub5;
		public string ClickTime;
		public string InstallTime;
		public string Agency;
		public string IsFb;
		public string Adgroup;
		public string AdgroupId;
		public string CampaignId;
		public string Adset;
		public string AdsetId;
		public string AdId;
	}

	/// <summary>
	/// Every member is inert: info is never ready, the info object is blank and the uid is empty.
	/// With this stub, InstallationTracker never sends a request.
	/// </summary>
	public class AppsFlyerServiceStub : IAppsFlyerService {
	    public InstallationInfo GetInstallationInfo()
	    {
	        return new InstallationInfo();
	    }

	    public bool InstallationInfoIsReady()
	    {
	        return false;
	    }

	    public void TrackAppLaunch()
	    {
	    }

	    public string AppsFlyerUid
	    {
            get {return string.Empty;}
        }

	    public void TrackEvent(AppsFlyerService.Events.AppsFlyerEvent evnt)
	    {
	    }
	}
}
