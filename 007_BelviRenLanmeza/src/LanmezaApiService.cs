using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BelviRen.Network;
using BelviRen.Social.Services;

namespace BelviRen.Lanmeza
{
    /// <summary>
    /// The messenger's sign-in and web API. Login asks the messenger app for a token (app to app,
    /// the reply coming back on the game's "vb" + AppId scheme); the other calls post JSON with the
    /// app id and the token held (ISessionHolder.LanmezaSessionToken) to the web API at
    /// LanmezaAuthConfig.ApiUrl. A token that the API refuses (NOT_AUTHENTICATED) is a
    /// LanmezaAuthException.
    /// </summary>
    public class LanmezaApiService : ILanmezaApiService
    {
        private const string TokenParameter = "token";

        private readonly LanmezaAuthConfig _config;
        private readonly IAppToAppCommunicator _appToAppCommunicator;
        private readonly ISessionHolder _sessionHolder;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IJsonSerializer _serializer;

        public LanmezaApiService(LanmezaAuthConfig config, IAppToAppCommunicator appToAppCommunicator, ISessionHolder sessionHolder,
            IHttpClientFactory httpClientFactory, IJsonSerializer serializer)
        {
            _config = config;
            _appToAppCommunicator = appToAppCommunicator;
            _sessionHolder = sessionHolder;
            _httpClientFactory = httpClientFactory;
            _serializer = serializer;
        }

        /// <summary>
        /// Returns the token of the messenger's reply, e.g. "vb1007://auth?token=...". No reply
        /// (no messenger on the device) or a reply without a token is a LanmezaAuthException.
        /// </summary>
        public async Task<string> Login()
        {
            var replyScheme = "vb" + _config.AppId;
            var url = string.Format("{0}://auth?appId={1}&bundleId={2}&callback={3}", _config.LanmezaAppId,
                Uri.EscapeDataString(_config.AppId), Uri.EscapeDataString(_config.BundleId ?? string.Empty), replyScheme);
            var reply = await _appToAppCommunicator.SendMessageAsync(url, replyScheme).ConfigureAwait(false);
            var token = UrlParser.GetParameterValueOrDefault(reply ?? string.Empty, TokenParameter);
            if (string.IsNullOrEmpty(token))
            {
                throw new LanmezaAuthException("The messenger handed back no token.");
            }
            return token;
        }

        public Task<LanmezaUser> GetProfile()
        {
            return Call<LanmezaUser>("profile");
        }

        public Task<BaseResponse> OnActiveUser()
        {
            return Call<BaseResponse>("activity");
        }

        public Task<LanmezaAddressBookWithStatus> GetFriends()
        {
            return Call<LanmezaAddressBookWithStatus>("addressbook");
        }

        public Task<List<LanmezaMessageResponseWithId>> SendRewardMessage(int messageType, string title, string img, string buttonText, params string[] userIds)
        {
            return Post<List<LanmezaMessageResponseWithId>>("messages", new
            {
                appId = _config.AppId,
                token = _sessionHolder.LanmezaSessionToken,
                type = messageType,
                title,
                img,
                buttonText,
                userIds
            });
        }

        private async Task<T> Call<T>(string method) where T : BaseResponse
        {
            var response = await Post<T>(method, new { appId = _config.AppId, token = _sessionHolder.LanmezaSessionToken }).ConfigureAwait(false);
            if (response != null && response.status == (int)LanmezaStatus.NOT_AUTHENTICATED)
            {
                throw new LanmezaAuthException("The messenger refused the token for " + method + ".");
            }
            return response;
        }

        private async Task<T> Post<T>(string method, object request)
        {
            using (var client = _httpClientFactory.CreateHttpClient())
            using (var reply = await client.PostAsync(_config.ApiUrl + "/" + method, _serializer.SerializeContent(request)).ConfigureAwait(false))
            {
                reply.EnsureSuccessStatusCode();
                return _serializer.Deserialize<T>(await reply.Content.ReadAsStringAsync().ConfigureAwait(false));
            }
        }
    }
}
