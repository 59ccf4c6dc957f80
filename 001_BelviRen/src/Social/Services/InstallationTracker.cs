/*
 * Reports install attribution to the authorization API. When the AppsFlyer service says its
 * installation info is ready, the info is copied field by field into a TrackInstallationRequest
 * with the current session token and sent. When the info is not ready, TrackInstallation does
 * nothing, and nothing in this class tries again later.
 */
using System.Threading.Tasks;
using BelviRen.Network;

namespace BelviRen.Social.Services {
    public class InstallationTracker : IInstallationTracker {
        private readonly IAppsFlyerService _appsFlyer;
        private readonly AuthorizationApiService _apiService;
        private readonly ISessionHolder _sessionHolder;

        public InstallationTracker(IAppsFlyerService appsFlyer, AuthorizationApiService apiService, ISessionHolder sessionHolder)
        {
            _appsFlyer = appsFlyer;
            _apiService = apiService;
            _sessionHolder = sessionHolder;
        }

        public void TrackInstallation() {
            TrySendInfo();
        }

        /// <summary>
        /// The bool result says whether a send was started, not whether it succeeded.
        /// </summary>
        private bool TrySendInfo() {
            if (_appsFlyer.InstallationInfoIsReady())
            {
                SendInstallationInfo(_appsFlyer.GetInstallationInfo());
                return true;
            }
            return false;
        }

	    /// <summary>
	    /// Because the method is async void, the caller gets no task and cannot await completion or
	    /// observe errors from it.
	    /// </summary>
	    private async void SendInstallationInfo(InstallationInfo info) { 
			// Tracker is fixed to "AppsFlyer". ClickTime, InstallTime, IsFb and AfMessage from
			// InstallationInfo are not copied into the request.
			var request = new TrackInstallationRequest { Session = _sessionHolder.SessionToken, 
                InstallationParams = new InstallationParams {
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
                    AdProviderUniqueDeviceId = _appsFlyer.AppsFlyerUid,
				} 
			};

            // ConfigureAwait(false) lets the continuation run off the captured context; nothing
            // follows the await.
            await FuncEx.Make(() => _apiService.TrackInstallSource(request)).Try().Do().ConfigureAwait(false);
		}
	}
}
