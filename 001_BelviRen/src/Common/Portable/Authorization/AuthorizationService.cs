/*
 * Authorizes the device against the server, optionally with social credentials, a chosen user or a
 * key. Each public authorize overload funnels into Authorize. Authorize builds a request from the
 * app version, device info and stored install-source data, sends it, applies any returned client
 * config properties and converts the response. Subclasses supply the social info used by key
 * authorization and the retry wrapper that requests without a key go through.
 */
using System;
using System.Threading.Tasks;

using BelviRen.Network;
using BelviRen.Social.Analytics;
using BelviRen.Social.Services;

namespace BelviRen.Common.Portable.Authorization
{
    public abstract class AuthorizationService : IAuthorizationService
    {
        private readonly IApplicationInfo _applicationInfo;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IAppsFlyerService _appsFlyer;
        private readonly AuthorizationApiService _authorizationApi;
        private readonly ILaunchOptionsStore _launchOptionStore;
        private readonly IClientProperties _clientProperties;

        /// <summary>
        /// Receives the API call and the request, so the subclass decides how to invoke the call
        /// and how to react to social-login errors. It is used for every request without a key.
        /// </summary>
        protected abstract Task<AuthorizationInfo> RetryWithSocialErrorHandler(Func<AuthorizeRequest, Task<AuthorizationInfo>> func, AuthorizeRequest request);
        protected abstract Task<SocialAuthorizationInfo> GetSocialAuthorizationInfo();

        protected AuthorizationService(AuthorizationApiService authorizationApi, IApplicationInfo applicationInfo, IDeviceInfoProvider deviceInfoProvider, ILaunchOptionsStore launchOptionStore, IAppsFlyerService appsFlyer, IClientProperties clientProperties)
        {
            _authorizationApi = authorizationApi;
            _applicationInfo = applicationInfo;
            _deviceInfoProvider = deviceInfoProvider;
            _appsFlyer = appsFlyer;
            _launchOptionStore = launchOptionStore;
            _clientProperties = clientProperties;
        }

        public async Task<DeviceAuthorizationResult> AuthorizeByKey(string key)
        {
            // Social info is fetched from the subclass first and sent together with the key. A
            // non-null key makes Authorize skip RetryWithSocialErrorHandler.
            return await Authorize(await GetSocialAuthorizationInfo(), key: key);
        }

        public Task<DeviceAuthorizationResult> AuthorizeDeviceLocal() 
        {
            return Authorize();
        }

        public Task<DeviceAuthorizationResult> AuthorizeDeviceLocal(string selectedUser)
        {
            return Authorize(selectedUser: selectedUser);
        }

        public Task<DeviceAuthorizationResult> AuthorizeSocial(SocialAuthorizationInfo socialInfo)
        {
            return Authorize(socialInfo: socialInfo);
        }

        public Task<DeviceAuthorizationResult> AuthorizeSocial(SocialAuthorizationInfo socialInfo, string selectedUser)
        {
            return Authorize(socialInfo, selectedUser);
        }

        private async Task<DeviceAuthorizationResult> Authorize(SocialAuthorizationInfo socialInfo = null, string selectedUser = null, string key = null)
        {
            var request = await GetAuthorizeRequest(socialInfo, selectedUser, key);

            AuthorizationInfo result;
            // For example, AuthorizeByKey("abc") calls the API once directly, while
            // AuthorizeSocial(info) or AuthorizeByKey(null) goes through the subclass handler.
            if (key != null)
            {
                // Because of ConfigureAwait(false), the rest of Authorize, including the
                // properties update, may run without the caller's synchronization context.
                result = await _authorizationApi.Authorize(request).ConfigureAwait(false);
            }
            else 
            {
                result = await RetryWithSocialErrorHandler(_authorizationApi.Authorize, request).ConfigureAwait(false);
            }


            // Properties are only updated when the response carries them; otherwise the current
            // ones are left unchanged.
            if (result.ClientConfigProperties != null)
            {
                _clientProperties.UpdateProperties(result.ClientConfigProperties);
            }

            return DeviceAuthorizationResult.FromApiResponse(result);
        }

        private async Task<AuthorizeRequest> GetAuthorizeRequest(SocialAuthorizationInfo socialInfo, string selectedUser, string key)
        {
            var deviceInfo = await _deviceInfoProvider.GetDeviceInfo();

            var request = new AuthorizeRequest
            {
                AppVersion = _applicationInfo.AppVersion,
                DeviceInfo = deviceInfo,
                SelectedUser = selectedUser,
                SocialInfo = socialInfo,
                Key = key,
                InstallSourceInfo = GetInstallSourceInfo()
            };

            return request;
        }

        private InstallSourceInfo GetInstallSourceInfo()
        {
            string afliateId;
            string campaignId;
            string trackerId;
            // The TryLoad result is not checked, and the request carries whatever values it leaves
            // in the out parameters.
            _launchOptionStore.TryLoad(out afliateId, out campaignId, out trackerId);

            return new InstallSourceInfo
            {
                AdProviderUniqueDeviceId = _appsFlyer.AppsFlyerUid,
                AffiliateId = afliateId,
                CampaignId = campaignId,
                TrackerId = trackerId
            };
        }

        public Task<string> UpdateSocialAuthorization(UpdateSocialAuthorizationRequest request)
        {
            // This goes straight to the API, without the subclass retry handler.
            return _authorizationApi.UpdateSocialAuthorization(request);
        }
    }
}
