/*
 * A single call to track the app installation.
 */
namespace BelviRen.Social.Services
{
    public interface IInstallationTracker
    {
        void TrackInstallation();
    }
}
