/*
 * Fixed IApplicationInfo whose AppVersion is set once in the constructor; its private setter stops
 * outside code from changing it.
 */
using BelviRen.Menu;
using BelviRen.Social.Services;

namespace BelviRen.Social
{
    public class ApplicationInfo : IApplicationInfo
    {
        public ApplicationInfo()
        {
            AppVersion = "1.5.32";
        }

        public string AppVersion { get; private set; }
    }
}
