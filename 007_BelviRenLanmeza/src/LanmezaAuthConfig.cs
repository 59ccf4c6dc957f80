using System;
using BelviRen.Network;

namespace BelviRen.Lanmeza
{
    /// <summary>
    /// The game's registration with the messenger: its app id there (the reply to a sign-in comes
    /// back on the "vb" + AppId scheme), the messenger's own app, the game's bundle, and the
    /// addresses of the messenger's web API and of its users' photos.
    /// </summary>
    public class LanmezaAuthConfig
    {
        /// <summary>
        /// The environment variable that holds the web API's address; when it is not set,
        /// DefaultApiUrl, the path /lanmeza under the game server's default address, is used.
        /// </summary>
        public const string ApiUrlVariable = "LANMEZA_API_URL";
        public const string DefaultApiUrl = NetworkConfig.DefaultServerAddress + "/lanmeza";

        public LanmezaAuthConfig(string appId)
        {
            AppId = appId;
            ApiUrl = (Environment.GetEnvironmentVariable(ApiUrlVariable) ?? DefaultApiUrl).TrimEnd('/');
            AvatarUrl = ApiUrl + "/photos/{0}";
        }

        public string AppId { get; private set; }

        /// <summary>
        /// The messenger's app; the sign-in link is sent on its scheme.
        /// </summary>
        public string LanmezaAppId { get; set; }

        public string BundleId { get; set; }

        public string ApiUrl { get; set; }

        /// <summary>
        /// A format string that takes a user's photo id as {0}.
        /// </summary>
        public string AvatarUrl { get; set; }
    }
}
