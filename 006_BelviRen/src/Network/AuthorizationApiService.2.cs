using System.Collections.Generic;
using Newtonsoft.Json;
using BelviRen.Social.Network.Api.Common.Dto;

namespace BelviRen.Network
{
    /// <summary>
    /// Reply to a test-session request, carrying only the new session string.
    /// </summary>
    public class CreateTestSessionResponse
    {
        [JsonProperty("session")]
        public string Session;
    }

    /// <summary>
    /// Reply to Authorize. All fields may be absent, so the nullable ones stay null rather than
    /// taking a default of 0 or false.
    /// </summary>
    public class AuthorizationInfo
    {
        [JsonProperty("authId")]
        public long? AuthId;

        [JsonProperty("authorizationType")]
        public string AuthorizationType;

        [JsonProperty("authorizationKey")]
        public string AuthorizationKey;

        /// <summary>
        /// Session string that later requests pass back through BaseRequest.Session.
        /// </summary>
        [JsonProperty("session")]
        public string Session;

        [JsonProperty("firstAuth")]
        public bool? FirstAuth;

        [JsonProperty("clientConfigProperties")]
        public List<ClientConfigProperty> ClientConfigProperties;

        /// <summary>
        /// NewUser and PreviousUser are the two accounts the reply can name; either may be null.
        /// </summary>
        [JsonProperty("newUser")]
        public User NewUser;

        [JsonProperty("previousUser")]
        public User PreviousUser;
    }

    /// <summary>
    /// Sign-in request; SocialInfo is left null for a login without a social account.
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
        [JsonProperty("appVersion")]
        public string AppVersion;
        /// <summary>
        /// Serialized as "key". Not to be confused with AuthorizationKey in the reply.
        /// </summary>
        [JsonProperty("key")]
        public string Key;
    }

    public class UpdateSocialAuthorizationRequest : BaseRequest
    {
        [JsonProperty("socialInfo")]
        public SocialAuthorizationInfo SocialInfo;
    }

    /// <summary>
    /// Install tracking request; the parameters travel nested under "installationParams".
    /// </summary>
    public class TrackInstallationRequest : BaseRequest
    {
        [JsonProperty("installationParams")]
        public InstallationParams InstallationParams;
    }
    public class InstallSourceInfo
    {
        [JsonProperty("trackerId")]
        public string TrackerId;

        /// <summary>
        /// Also present in InstallationParams under the same JSON name; the two are serialized
        /// separately.
        /// </summary>
        [JsonProperty("adProviderUniqueDeviceId")]
        public string AdProviderUniqueDeviceId;

        [JsonProperty("affiliateId")]
        public string AffiliateId;

        [JsonProperty("campaignId")]
        public string CampaignId;
    }
    /// <summary>
    /// Properties is null when the reply omits the list.
    /// </summary>
    public class ClientConfigResponse
    {
        [JsonProperty("properties")]
        public List<ClientConfigProperty> Properties;
    }
    /// <summary>
    /// Value is always sent as a string; Type tells the reader how to interpret it.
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
    /// Attribution parameters. Every field is a string, and the JSON names must match the server
    /// exactly, including the ordering of the afSub fields.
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
        /// Nullable, so it is left out as null instead of being sent as 0 when unknown.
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
    /// JSON name "authenticationtype" is all lowercase, unlike the other keys; it must stay that
    /// way to match the server.
    /// </summary>
    public class CreateTestSessionRequest : BaseRequest
    {
        [JsonProperty("deviceAuthorizationInfo")]
        public DeviceAuthorizationInfo DeviceAuthorizationInfo;
        [JsonProperty("userId")]
        public long? UserId;
        [JsonProperty("user")]
        public User User;
        [JsonProperty("authenticationtype")]
        public string Authenticationtype;
    }
}
