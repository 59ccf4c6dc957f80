using System;

namespace BelviRen.Network
{
    /// <summary>
    /// Addresses of the server's services. They are built from the server's base address, read
    /// from the environment variable BELVIREN_SERVER_URL, and the stage: {server}/{stage}/{service}/.
    /// InitServerOperation may replace each of them with an address sent in the client properties.
    /// </summary>
    public static class NetworkConfig
    {
        public const string ServerAddressVariable = "BELVIREN_SERVER_URL";
        /// <summary>
        /// Used when the variable is not set: port 8080 on the loopback address.
        /// </summary>
        public const string DefaultServerAddress = "http://127.0.0.1:8080";

        public static string AuthorizationServiceUri;
        public static string GameServiceUri;
        public static string GiftServiceUri;
        public static string InappServiceUri;
        public static string PaymentServiceUri;
        public static string PushServiceUri;
        public static string ContestsServiceUri;
        public static string GenericClientEventsUri;
        public static string SpecificClientEventsUri;

        static NetworkConfig()
        {
            SetStage(null);
        }

        /// <summary>
        /// Points every service at the given stage of the server; a null or empty stage leaves the
        /// stage out of the path.
        /// </summary>
        public static void SetStage(string stage)
        {
            var root = ServerAddress() + "/";
            if (!String.IsNullOrEmpty(stage))
                root += stage + "/";
            AuthorizationServiceUri = root + "authorization/";
            GameServiceUri = root + "game/";
            GiftServiceUri = root + "gift/";
            InappServiceUri = root + "inapp/";
            PaymentServiceUri = root + "payment/";
            PushServiceUri = root + "push/";
            ContestsServiceUri = root + "contests/";
            GenericClientEventsUri = root + "genericevents/";
            SpecificClientEventsUri = root + "specificevents/";
        }

        /// <summary>
        /// Crash reports go to the application's own path, whatever the stage.
        /// </summary>
        public static string GetSilentCrashUri(string appId)
        {
            return ServerAddress() + "/apps/" + appId + "/";
        }

        private static string ServerAddress()
        {
            return (Environment.GetEnvironmentVariable(ServerAddressVariable) ?? DefaultServerAddress).TrimEnd('/');
        }
    }
}
