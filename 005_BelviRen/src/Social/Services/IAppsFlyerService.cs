/*
 * Contract for the install-attribution service: its uid, installation info with a readiness check,
 * and tracking of launches and events.
 */
using BelviRen.Social.Services.AppsFlyerService.Events;

namespace BelviRen.Social.Services
{
    public interface IAppsFlyerService
    {
        string AppsFlyerUid { get; }

        InstallationInfo GetInstallationInfo();

        bool InstallationInfoIsReady();

        void TrackAppLaunch();

        void TrackEvent(AppsFlyerEvent evnt);
    }
}
