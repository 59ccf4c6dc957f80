using System;
using System.Threading.Tasks;
using BelviRen.Common.Portable.Authorization;
using BelviRen.Network;
using BelviRen.Social.Analytics;
using BelviRen.Social.Services;

namespace BelviRen.Lanmeza
{
    /// <summary>
    /// Signs in to the game's server with the messenger's token held, when there is one. A social
    /// sign-in that the server refuses goes through IExceptionHandlerFacade.SocialNotAuthorized:
    /// the standalone login drops the token, and the repeat carries the social info that stands then.
    /// </summary>
    public class LanmezaAuthorizationService : AuthorizationService
    {
        private readonly ISessionHolder _sessionHolder;
        private readonly IExceptionHandlerFacade _exceptionHandlerFacade;

        public LanmezaAuthorizationService(AuthorizationApiService authorizationApi, IApplicationInfo applicationInfo,
            IDeviceInfoProvider deviceInfoProvider, ILaunchOptionsStore launchOptionStore, IAppsFlyerService appsFlyer,
            IClientProperties clientProperties, ISessionHolder sessionHolder, IExceptionHandlerFacade exceptionHandlerFacade)
            : base(authorizationApi, applicationInfo, deviceInfoProvider, launchOptionStore, appsFlyer, clientProperties)
        {
            _sessionHolder = sessionHolder;
            _exceptionHandlerFacade = exceptionHandlerFacade;
        }

        protected override Task<AuthorizationInfo> RetryWithSocialErrorHandler(Func<AuthorizeRequest, Task<AuthorizationInfo>> func, AuthorizeRequest request)
        {
            var repeat = false;
            return _exceptionHandlerFacade.SocialNotAuthorized(async () =>
            {
                if (repeat)
                {
                    request.SocialInfo = await GetSocialAuthorizationInfo().ConfigureAwait(false);
                }
                repeat = true;
                return await func(request).ConfigureAwait(false);
            });
        }

        protected override Task<SocialAuthorizationInfo> GetSocialAuthorizationInfo()
        {
            var token = _sessionHolder.LanmezaSessionToken;
            return Task.FromResult(string.IsNullOrEmpty(token) ? null : new SocialAuthorizationInfo { SocialNetwork = "lanmeza", SocialToken = token });
        }
    }
}
