/*
 * Client for the authorization service. Each public method sends one request DTO to a fixed
 * endpoint and returns a task for the typed reply. Every call builds a delegate over the inherited
 * DoRequest with FuncEx.Make, may wrap it with handlers from ExceptionHandlerFacade, and passes
 * the result to FuncEx.Do. All endpoints share one base URI, service name and POST verb, and
 * differ only in the method segment. The remaining classes are the request and reply shapes, whose
 * Newtonsoft.Json JsonProperty attributes map each field to its wire key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Threading.Tasks;
using BelviRen.Network.Http;
using BelviRen.Network.Utils;
using BelviRen.Social.Network.Api.Common.Dto;

namespace BelviRen.Network
{
    public class AuthorizationApiService : BaseApiService
    {
        /// <summary>
        /// Every endpoint in this class uses this verb, so changing it changes all five calls at
        /// once.
        /// </summary>
        private const string HttpMethod = "POST";
        private const string ServiceName = "authorization";

        /// <summary>
        /// Each instance's field initializers read this property when the service is built, and
        /// each address keeps that string. A later change to NetworkConfig does not reach an
        /// instance that already exists.
        /// </summary>
        private static string BaseUri => NetworkConfig.AuthorizationServiceUri;

        /// <summary>
        /// All five addresses differ only in the final segment, for example authorize here versus
        /// createTestSession below.
        /// </summary>
        private readonly ServiceAddress _authorize =
            new ServiceAddress(BaseUri, ServiceName, "authorize", HttpMethod);

        private readonly ServiceAddress _getSpecialClientConfigProperties =
            new ServiceAddress(BaseUri, ServiceName, "getSpecialClientConfigProperties", HttpMethod);

        private readonly ServiceAddress _trackInstallSource =
            new ServiceAddress(BaseUri, ServiceName, "trackInstallSource", HttpMethod);

        private readonly ServiceAddress _updateSocialAuthorization =
            new ServiceAddress(BaseUri, ServiceName, "updateSocialAuthorization", HttpMethod);

        private readonly ServiceAddress _createTestSession =
            new ServiceAddress(BaseUri, ServiceName, "createTestSession", HttpMethod);

        /// <summary>
        /// The four dependencies go straight to BaseApiService; beyond the endpoint addresses this
        /// class keeps no state of its own.
        /// </summary>
        public AuthorizationApiService(IHttpClientFactory clientFactory,
                                       IJsonSerializer serializer,
                                       IExceptionHandlerFacade exceptionHandlerFacade,
                                       IRequestSettings requestSettings)
            : base(clientFactory, serializer, exceptionHandlerFacade, requestSettings)
        {
        }

        /// <summary>
        /// The request delegate is wrapped with SocialNotAuthorized alone, without the two retry
        /// handlers used by the config and install-source calls.
        /// </summary>
        public Task<AuthorizationInfo> Authorize(AuthorizeRequest request)
        {
            return
                FuncEx.Do(
                        FuncEx.Wrap(
                            FuncEx.Make(() => DoRequest<AuthorizeRequest, AuthorizationInfo>(_authorize, request)),
                            ExceptionHandlerFacade.SocialNotAuthorized));
        }
        /// <summary>
        /// The wrappers nest. RetryWhenNoInternet is applied to the bare request first and
        /// RetryWhenServerError goes around that, so the server-error handler is the outer layer of
        /// the chain that FuncEx.Do runs. Swapping the two Wrap calls reverses that order.
        /// </summary>
        public Task<ClientConfigResponse> GetSpecialClientConfigProperties(BaseRequest request)
        {
            return
                FuncEx.Do(
                        FuncEx.Wrap(
                            FuncEx.Wrap(
                            FuncEx.Make(() => DoRequest<BaseRequest, ClientConfigResponse>(_getSpecialClientConfigProperties, request)),
                            ExceptionHandlerFacade.RetryWhenNoInternet),
                            ExceptionHandlerFacade.RetryWhenServerError));
        }
        /// <summary>
        /// Uses the same two-layer chain as GetSpecialClientConfigProperties, but the reply is
        /// requested as a plain string rather than a response DTO.
        /// </summary>
        public Task<string> TrackInstallSource(TrackInstallationRequest request)
        {
            return
                FuncEx.Do(
                        FuncEx.Wrap(
                            FuncEx.Wrap(
                            FuncEx.Make(() => DoRequest<TrackInstallationRequest, string>(_trackInstallSource, request)),
                            ExceptionHandlerFacade.RetryWhenNoInternet),
                            ExceptionHandlerFacade.RetryWhenServerError));
        }
        /// <summary>
        /// The bare request goes to FuncEx.Do with no handler wrapped around it, unlike Authorize
        /// and the retrying calls.
        /// </summary>
        public Task<string> UpdateSocialAuthorization(UpdateSocialAuthorizationRequest request)
        {
            var result = FuncEx.Do(FuncEx.Make(() => DoRequest<UpdateSocialAuthorizationRequest, string>(_updateSocialAuthorization, request)));

            return result;
        }

        /// <summary>
        /// Also unwrapped: the test-session request goes straight from FuncEx.Make to FuncEx.Do.
        /// </summary>
        public Task<CreateTestSessionResponse> CreateTestSession(CreateTestSessionRequest request)
        {
            var result = FuncEx.Do(FuncEx.Make(() => DoRequest<CreateTestSessionRequest, CreateTestSessionResponse>(_createTestSession, request)));

            return result;
        }
    }

    public class CreateTestSessionResponse
    {
        [JsonProperty("session")]
        public string Session;
    }

    /// <summary>
    /// Reply to Authorize. AuthId and FirstAuth are nullable, so they stay null when the JSON omits
    /// them and callers can tell a missing value from 0 or false.
    /// </summary>
    public class AuthorizationInfo
    {
        [JsonProperty("authId")]
        public long? AuthId;

        [JsonProperty("authorizationType")]
        public string AuthorizationType;

        [JsonProperty("authorizationKey")]
        public string AuthorizationKey;

        [JsonProperty("session")]
        public string Session;

        [JsonProperty("firstAuth")]
        public bool? FirstAuth;

        /// <summary>
        /// Uses the same ClientConfigProperty element type as ClientConfigResponse.Properties.
        /// </summary>
        [JsonProperty("clientConfigProperties")]
        public List<ClientConfigProperty> ClientConfigProperties;

        /// <summary>
        /// NewUser and PreviousUser are both full User objects; either stays null if the reply
        /// leaves it out.
        /// </summary>
        [JsonProperty("newUser")]
        public User NewUser;

        [JsonProperty("previousUser")]
        public User PreviousUser;
    }

    /// <summary>
    /// Inherits the session key from BaseRequest and adds install source, device, social and
    /// version data, all sent as one JSON object.
    /// </summary>
    public class AuthorizeRequest : BaseRequest
    {
        [JsonProperty("installSourceInfo")]
        public InstallSourceInfo InstallSourceInfo;
        [JsonProperty("deviceInfo")]
        public DeviceAuthorizationInfo DeviceInfo;
        [JsonProperty("selectedUser")] 
        public string SelectedUser;
        [JsonProperty("socialInfo")]
        public SocialAuthorizationInfo SocialInfo;
        /// <summary>
        /// This top-level appVersion is independent of the appVersion nested inside deviceInfo; the
        /// two are separate fields.
        /// </summary>
        [JsonProperty("appVersion")]
        public string AppVersion;
        [JsonProperty("key")]
        public string Key;
    }

    public class UpdateSocialAuthorizationRequest : BaseRequest
    {
        [JsonProperty("socialInfo")]
        public SocialAuthorizationInfo SocialInfo;
    }

    /// <summary>
    /// Nests all attribution data under installationParams, whereas AuthorizeRequest carries the
    /// smaller InstallSourceInfo.
    /// </summary>
    public class TrackInstallationRequest : BaseRequest
    {
        [JsonProperty("installationParams")]
        public InstallationParams InstallationParams;
    }
    /// <summary>
    /// The campaignId and adProviderUniqueDeviceId keys also appear in InstallationParams under the
    /// same names.
    /// </summary>
    public class InstallSourceInfo
    {
        [JsonProperty("trackerId")]
        public string TrackerId;

        [JsonProperty("adProviderUniqueDeviceId")]
        public string AdProviderUniqueDeviceId;

        [JsonProperty("affiliateId")]
        public string AffiliateId;

        [JsonProperty("campaignId")]
        public string CampaignId;
    }
    public class ClientConfigResponse
    {
        [JsonProperty("properties")]
        public List<ClientConfigProperty> Properties;
    }
    /// <summary>
    /// Each property is a key with a value string and a type string; this class keeps the value as
    /// text and does not convert it by type.
    /// </summary>
    public class ClientConfigProperty
    {
        [JsonProperty("type")]
        public string Type;

        [JsonProperty("value")]
        public string Value;

        [JsonProperty("key")]
        public string Key;
    }


    /// <summary>
    /// A flat set of string fields. Every key, including afSub1 to afSub5, is written exactly as
    /// its attribute gives it.
    /// </summary>
    public class InstallationParams
    {
        [JsonProperty("agency")]
        public string Agency;

        [JsonProperty("clickId")]
        public string ClickId;

        [JsonProperty("adGroupId")]
        public string AdGroupId;

        [JsonProperty("adGroup")]
        public string AdGroup;

        [JsonProperty("campaign")]
        public string Campaign;

        [JsonProperty("campaignId")]
        public string CampaignId;

        [JsonProperty("afSiteId")]
        public string AfSiteId;

        [JsonProperty("adsetId")]
        public string AdsetId;

        [JsonProperty("afSub1")]
        public string AfSub1;

        [JsonProperty("afSub5")]
        public string AfSub5;

        [JsonProperty("afSub4")]
        public string AfSub4;

        [JsonProperty("tracker")]
        public string Tracker;

        [JsonProperty("adId")]
        public string AdId;

        [JsonProperty("afSub3")]
        public string AfSub3;

        [JsonProperty("afSub2")]
        public string AfSub2;

        [JsonProperty("adset")]
        public string Adset;

        [JsonProperty("mediaSource")]
        public string MediaSource;

        [JsonProperty("adProviderUniqueDeviceId")]
        public string AdProviderUniqueDeviceId;

        [JsonProperty("afStatus")]
        public string AfStatus;
    }

    /// <summary>
    /// Объект инфы об устройстве, расширяется доп данными
    /// </summary>
    public class DeviceAuthorizationInfo : DeviceInfo
    {
        /// <summary>
        /// Because the class extends DeviceInfo, these two fields are serialized in one flat object
        /// together with all the DeviceInfo fields.
        /// </summary>
        [JsonProperty("advertiserId")]
        public string AdvertiserId;

        [JsonProperty("imei")]
        public string Imei;
    }

    /// <summary>
    /// Объект инфы об устройстве
    /// </summary>
    public class DeviceInfo
    {
        [JsonProperty("macAddress")]
        public string MacAddress;
        [JsonProperty("userCountry")]
        public string UserCountry;
        [JsonProperty("type")]
        public string Type;
        [JsonProperty("uniqueDeviceId")]
        public string UniqueDeviceId;
        /// <summary>
        /// The only non-string field in DeviceInfo. It is nullable, so it reads null rather than 0
        /// when unset.
        /// </summary>
        [JsonProperty("appVersionInteger")]
        public int? AppVersionInteger;
        [JsonProperty("platform")]
        public string Platform;
        [JsonProperty("os")]
        public string Os;
        [JsonProperty("serialNumber")]
        public string SerialNumber;
        [JsonProperty("appVersion")]
        public string AppVersion;
        [JsonProperty("ipCity")]
        public string IpCity;
        [JsonProperty("resolution")]
        public string Resolution;
        [JsonProperty("androidId")]
        public string AndroidId;
        [JsonProperty("device")]
        public string Device;
        [JsonProperty("vendorId")]
        public string VendorId;
        [JsonProperty("osVersion")]
        public string OsVersion;
        [JsonProperty("ipAddress")]
        public string IpAddress;
        [JsonProperty("ipCountry")]
        public string IpCountry;
        [JsonProperty("browser")]
        public string Browser;
        [JsonProperty("locale")]
        public string Locale;
    }

    /// <summary>
    /// Объект для передачи социальной авторизации
    /// </summary>
    public class SocialAuthorizationInfo
    {
        [JsonProperty("socialToken")]
        public string SocialToken;
        [JsonProperty("socialNetwork")]
        public string SocialNetwork;
    }

    /// <summary>
    /// Identifies the user both by the nullable numeric userId and by a full User object.
    /// </summary>
    public class CreateTestSessionRequest : BaseRequest
    {
        [JsonProperty("deviceAuthorizationInfo")]
        public DeviceAuthorizationInfo DeviceAuthorizationInfo;
        [JsonProperty("userId")]
        public long? UserId;
        [JsonProperty("user")]
        public User User;
        /// <summary>
        /// The wire key is all lowercase, authenticationtype, unlike the camelCase keys elsewhere.
        /// The attribute text is exactly what gets sent.
        /// </summary>
        [JsonProperty("authenticationtype")]
        public string Authenticationtype;
    }
}
