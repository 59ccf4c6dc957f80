/*
 * Exposes the app version as a read-only string.
 */
namespace BelviRen.Social.Services
{
    public interface IApplicationInfo
    {
        string AppVersion { get; }
    }
}
