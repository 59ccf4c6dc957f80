/*
 * Read-only access to the application's version string.
 */
using BelviRen.Menu;

namespace BelviRen.Social.Services
{
    public interface IApplicationInfo
    {
        string AppVersion { get; }
    }
}
