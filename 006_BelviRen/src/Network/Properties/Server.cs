using BelviRen.Network.Utils;

namespace BelviRen.Network.Properties
{
    /// <summary>
    /// Client property keys of the server's service addresses; each description is the key that the
    /// server sends.
    /// </summary>
    public static class Server
    {
        public enum Urls
        {
            [Description("server.urls.authorization")]
            AuthApi,
            [Description("server.urls.game")]
            GameApi,
            [Description("server.urls.gift")]
            GiftApi,
            [Description("server.urls.inapp")]
            InApi,
            [Description("server.urls.payment")]
            PaymentApi,
            [Description("server.urls.push")]
            PushApi,
            [Description("server.urls.genericEvents")]
            GenericEvents
        }
    }
}
