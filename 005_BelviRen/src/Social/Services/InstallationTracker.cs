/*
 * Sends install attribution to the server once the attribution service reports the data as ready.
 * TrackInstallation checks readiness and, if the data is ready, builds a TrackInstallationRequest
 * from the installation info, the current session token and the service uid. It then starts
 * sending without waiting for the result. If the data is not ready, nothing is sent and this class
 * schedules no retry.
 */
using System;
using BelviRen.Network;
using BelviRen.Network.Utils;
using BelviRen.Social.Network.Api.Common.Dto;

namespace BelviRen.Social.Services
{
	public class InstallationTracker: IInstallationTracker
	{
		private readonly IAppsFlyerService _appsFlyer;
		private readonly AuthorizationApiService _apiService;
		private readonly ISessionHolder _sessionHolder;

		public InstallationTracker(IAppsFlyerService appsFlyer, AuthorizationApiService apiService, ISessionHolder sessionHolder)
		{
			_appsFlyer = appsFlyer;
			_apiService = apiService;
			_sessionHolder = sessionHolder;
		}

		public void TrackInstallation()
		{
			TrySendInfo();
		}

		/// <summary>
		/// The result tells only whether a send was started, not whether it succeeded, and
		/// TrackInstallation discards it.
		/// </summary>
		private bool TrySendInfo()
		{
			if (_appsFlyer.InstallationInfoIsReady())
			{
				var installationInfo = _appsFlyer.GetInstallationInfo();
				SendInstallationInfo(installationInfo);
				return true;
			}
			return false;
		}

		/// <summary>
		/// As an async void method it returns to the caller at its first await, and the caller has
		/// no task to wait on.
		/// </summary>
		private async void SendInstallationInfo(InstallationInfo info)
		{
			// AfMessage, ClickTime, InstallTime and IsFb are not copied into the request, and
			// Tracker is always "AppsFlyer".
			var request = new TrackInstallationRequest
			{
			    Session = _sessionHolder.SessionToken,
			    InstallationParams = new InstallationParams
			    {
			        Agency = info.Agency,
			        ClickId = info.ClickId,
			        AdGroupId = info.AdgroupId,
			        AdGroup = info.Adgroup,
			        Campaign = info.Campaign,
			        CampaignId = info.CampaignId,
			        AfSiteId = info.AfSiteid,
			        AdsetId = info.AdsetId,
			        AfSub1 = info.AfSub1,
			        AfSub5 = info.AfSub5,
			        AfSub4 = info.AfSub4,
			        Tracker = "AppsFlyer",
			        Adset = info.Adset,
			        AfSub3 = info.AfSub3,
			        AfSub2 = info.AfSub2,
			        AdId = info.AdId,
			        MediaSource = info.MediaSource,
			        AfStatus = info.AfStatus,
					AdProviderUniqueDeviceId = _appsFlyer.AppsFlyerUid
			    }
			};
			// ConfigureAwait(false) lets the continuation run without returning to the captured
			// synchronization context.
			await FuncEx.Do(MaybeEx.Try(FuncEx.Make(() => _apiService.TrackInstallSource(request)))).ConfigureAwait(false);
		}
	}
}
