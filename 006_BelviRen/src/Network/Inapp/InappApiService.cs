/*
 * Sends the two in-app message calls as POST requests to endpoints under
 * NetworkConfig.InappServiceUri. Each call passes its typed request and endpoint to the inherited
 * DoRequest.
 */
#region Usings
using System.Threading.Tasks;
using Newtonsoft.Json;
using BelviRen.Social.Network.Api.Inapp.Dto;
using BelviRen.Network.Utils;
#endregion

namespace BelviRen.Network.Inapp
{
    public class InappApiService : BaseApiService
    {
        private const string HttpMethod = "POST";

        /// <summary>
        /// Instance field initializers read BaseUri when each service is constructed, so the URI is
        /// taken once per instance.
        /// </summary>
        private readonly ServiceAddress _listInApps =
            new ServiceAddress(BaseUri, "listInApps", HttpMethod);

        private readonly ServiceAddress _updateUserLastSeenInApp =
            new ServiceAddress(BaseUri, "updateUserLastSeenInApp",
                HttpMethod);

        #region Constructors
        public InappApiService(
            IHttpClientFactory clientFactory,
            IJsonSerializer serializer,
            IExceptionHandlerFacade exceptionHandlerFacade) : base(clientFactory, serializer, exceptionHandlerFacade)
        {
        }
        #endregion

        private static string BaseUri
        {
            get { return NetworkConfig.InappServiceUri; }
        }

        public Task<InAppMessageResponse> ListInApps(
            InAppMessageListRequest request)
        {
            // Make only fixes the lambda's type and Do invokes it at once, so this is the same as
            // calling DoRequest directly.
            return FuncEx.Do(
                FuncEx.Make(
                    () => DoRequest<InAppMessageListRequest, InAppMessageResponse>(
                        _listInApps, request)));
        }

        public Task<string> UpdateUserLastSeenInApp(
            UserLastSeenInAppRequest request)
        {
            // Same pattern as ListInApps, with string as the response type argument to DoRequest.
            return FuncEx.Do(
                FuncEx.Make(
                    () => DoRequest<UserLastSeenInAppRequest, string>(
                        _updateUserLastSeenInApp, request)));
        }
    }
}
