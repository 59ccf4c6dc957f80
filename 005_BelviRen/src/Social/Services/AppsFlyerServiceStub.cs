/*
 * Defines the installation attribution record as plain string fields and gives IAppsFlyerService
 * an implementation that does nothing. The stub returns an empty record and an empty uid, and it
 * ignores app launches and events.
 */
using BelviRen.Social.Services.AppsFlyerService.Events;

namespace BelviRen.Social.Services
{
public class InstallationInfo
{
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

public class AppsFlyerServiceStub: IAppsFlyerService
{
	public AppsFlyerServiceStub()
	{
	}

	public InstallationInfo GetInstallationInfo()
	{
		return new InstallationInfo();
	}

	/// <summary>
	/// Because this always returns false, InstallationTracker never sends installation info while
	/// this stub is in use.
	/// </summary>
	public bool InstallationInfoIsReady()
	{
		return false;
	}

	public void TrackAppLaunch()
	{
	}

	public string AppsFlyerUid
	{
		get { return string.Empty; }
	}

	public void TrackEvent(AppsFlyerEvent evnt)
	{
		
	}
}
}
