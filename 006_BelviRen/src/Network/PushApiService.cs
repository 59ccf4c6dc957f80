using System.Threading.Tasks;
using Newtonsoft.Json;
using BelviRen.Network.Http;
using BelviRen.Network.Utils;
using BelviRen.Social.Network.Api.Common.Dto;

namespace BelviRen.Network
{
    /// <summary>
    /// Client of the push service: tells the server the device's push registration, sent as a
    /// POST.
    /// </summary>
    public class PushApiService : BaseApiService
    {
        private const string HttpMethod = "POST";
        private const string ServiceName = "push";

        private static string BaseUri => NetworkConfig.PushServiceUri;

        private readonly ServiceAddress _registerForPushNotifications = new ServiceAddress(BaseUri, ServiceName, "registerForPushNotifications", HttpMethod);

        public PushApiService(IHttpClientFactory clientFactory, IJsonSerializer serializer, IExceptionHandlerFacade exceptionHandlerFacade, IRequestSettings requestSettings)
            : base(clientFactory, serializer, exceptionHandlerFacade, requestSettings)
        { }

        /// <summary>
        /// The reply is read as a plain string.
        /// </summary>
        public Task<string> RegisterForPushNotifications(RegisterForPushNotificationsRequest request)
        {
            return FuncEx.Do(FuncEx.Make(() => DoRequest<RegisterForPushNotificationsRequest, string>(_registerForPushNotifications, request)));
        }
    }

    /// <summary>
    /// DeviceToken is the registration id that the push service gave the device.
    /// </summary>
    public class RegisterForPushNotificationsRequest : BaseRequest
    {
        [JsonProperty("deviceToken")]
        public string DeviceToken;
    }
}
