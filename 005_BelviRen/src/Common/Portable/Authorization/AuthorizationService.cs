/*
 * Authorizes a device with the backend, optionally with social login data, a selected user or a
 * key. Every public authorize method leads into Authorize. Authorize builds a request from device
 * info, the app version and install-source data, sends it through the API service, applies any
 * client config properties that come back, and converts the answer into a
 * DeviceAuthorizationResult. Subclasses supply the social authorization info and the retry or
 * error handling that wraps calls made without a key.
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

        protected AuthorizationService(AuthorizationApiService authorizationApi,
            IApplicationInfo applicationInfo, IDeviceInfoProvider deviceInfoProvider, ILaunchOptionsStore launchOptionStore
            , IAppsFlyerService appsFlyer, IClientProperties clientProperties)
        {
            _authorizationApi = authorizationApi;
            _applicationInfo = applicationInfo;
            _deviceInfoProvider = deviceInfoProvider;
            _appsFlyer = appsFlyer;
            _launchOptionStore = launchOptionStore;
            _clientProperties = clientProperties;
        }

        /// <summary>
        /// Wraps the API call for each request that has no key; the subclass decides how social
        /// errors are retried or handled.
        /// </summary>
        protected abstract Task<AuthorizationInfo> RetryWithSocialErrorHandler(Func<AuthorizeRequest, Task<AuthorizationInfo>> func, AuthorizeRequest request);

        protected abstract Task<SocialAuthorizationInfo> GetSocialAuthorizationInfo();

        public async Task<DeviceAuthorizationResult> AuthorizeByKey(string key)
        {
            // Key authorization still sends whatever social info the subclass currently provides.
            var socialInfo = await GetSocialAuthorizationInfo();
           return await Authorize(socialInfo, null, key); 
        }

        public Task<DeviceAuthorizationResult> AuthorizeDeviceLocal()
        {
            return Authorize();
        }

        public Task<DeviceAuthorizationResult> AuthorizeDeviceLocal(string selectedUser)
        {
            return Authorize(null, selectedUser);
        }

        public Task<DeviceAuthorizationResult> AuthorizeSocial(SocialAuthorizationInfo socialInfo)
        {
            return Authorize(socialInfo: socialInfo);
        }

        public Task<DeviceAuthorizationResult> AuthorizeSocial(SocialAuthorizationInfo socialInfo, string selectedUser)
        {
            return Authorize(socialInfo: socialInfo, selectedUser: selectedUser);
        }

        private async Task<DeviceAuthorizationResult> Authorize(SocialAuthorizationInfo socialInfo = null, string selectedUser = null, string key = null)
        {
            AuthorizeRequest request = await GetAuthorizeRequest(socialInfo, selectedUser, key);
            AuthorizationInfo authorizationInfo;
            // A request with a key calls the API once, directly; every other request goes through
            // the subclass's retry wrapper.
            if (key == null)
            {
                authorizationInfo =
                await RetryWithSocialErrorHandler(_authorizationApi.Authorize, request).ConfigureAwait(false);
            }
            else
            {
                authorizationInfo = await _authorizationApi.Authorize(request).ConfigureAwait(false);
            }
            var authInfo = authorizationInfo;
            // Properties are updated only when the response carries them. Because of
            // ConfigureAwait(false) above, this and the conversion below may run on a thread other
            // than the caller's.
            if (authInfo.ClientConfigProperties != null)
            {
                _clientProperties.UpdateProperties(authInfo.ClientConfigProperties);
            }
            return DeviceAuthorizationResult.FromApiResponse(authInfo);
        }

        private async Task<AuthorizeRequest> GetAuthorizeRequest(SocialAuthorizationInfo socialInfo,
            string selectedUser, string key)
        {
            // Device info is fetched again for each authorization.
            var info = await _deviceInfoProvider.GetAuthorizationDeviceInfo();
            InstallSourceInfo installInfo = GetInstallSourceInfo();

            return new AuthorizeRequest()
            {
                AppVersion = _applicationInfo.AppVersion,
                DeviceInfo = info,
                SelectedUser = selectedUser,
                SocialInfo = socialInfo,
                Key = key,
                InstallSourceInfo = installInfo
            };
        }

        /// <summary>
        /// Combines the AppsFlyer device id with the affiliate, campaign and tracker ids from the
        /// launch options store. The ids are whatever TryLoad leaves in its out parameters.
        /// </summary>
        private InstallSourceInfo GetInstallSourceInfo()
        {
            string affiliateId;
            string campaignId;
            string trackerId;
            _launchOptionStore.TryLoad(out affiliateId, out campaignId, out trackerId);
            return new InstallSourceInfo
            {
                AdProviderUniqueDeviceId = _appsFlyer.AppsFlyerUid,
                AffiliateId = affiliateId,
                CampaignId = campaignId,
                TrackerId = trackerId
            };
        }

        /// <summary>
        /// Passes straight through to the API service without adding device or install data.
        /// </summary>
        public Task<string> UpdateSocialAuthorization(UpdateSocialAuthorizationRequest request)
        {
            return _authorizationApi.UpdateSocialAuthorization(request);
        }
    }
}
