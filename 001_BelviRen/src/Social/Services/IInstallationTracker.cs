/*
 * Declares one parameterless hook, with no result, for recording an installation.
 */
namespace BelviRen.Social.Services
{
    public interface IInstallationTracker
    {
        void TrackInstallation();
    }
}
