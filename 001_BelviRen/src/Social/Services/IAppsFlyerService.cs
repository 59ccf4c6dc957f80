/*
 * AppsFlyer tracking: installation info with a readiness check, app launch and custom event
 * tracking, and the AppsFlyer user id.
 */
using BelviRen.Social.Services.AppsFlyerService.Events;

namespace BelviRen.Social.Services
{
    public interface IAppsFlyerService
    {
        InstallationInfo GetInstallationInfo();
        bool InstallationInfoIsReady();
        void TrackAppLaunch();
        void TrackEvent(AppsFlyerEvent evnt);
        string AppsFlyerUid { get; } 
    }
}
