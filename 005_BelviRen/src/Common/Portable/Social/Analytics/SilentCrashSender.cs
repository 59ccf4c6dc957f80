/*
 * Posts crash reports to an upload endpoint chosen per application. The constructor resolves the
 * endpoint from the app id and builds the request service once. Each SendCrash call builds a POST
 * address for crashes/upload under the silentcrash service, looks up that address's timeout in the
 * request settings, and sends the model.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Common.Portable.Social.Analytics.Models;
using BelviRen.Network;
using BelviRen.Network.Http;
using BelviRen.Network.Utils;

namespace BelviRen.Common.Portable.Social.Analytics
{
    public class SilentCrashSender : ISilentCrashSender
    {
        private readonly string _silentCrashUri;
        private readonly ApiRequestService _apiRequestService;
        private readonly IRequestSettings _requestSettings;

        private const string HttpMethod = "POST";
        private const string ServiceName = "silentcrash";

        public SilentCrashSender(IFormSerializer serializer, IHttpClientFactory httpFactory, string appId, IRequestSettings requestSettings)
        {
            _requestSettings = requestSettings;
            _silentCrashUri = NetworkConfig.GetSilentCrashUri(appId);
            _apiRequestService = new ApiRequestService(serializer, httpFactory);
        }

        public async Task SendCrash(CrashModel crashModel)
        {
            var address = new ServiceAddress(_silentCrashUri,
                ServiceName, "crashes/upload", HttpMethod);
            // The request lambda is bound to crashModel with FuncEx.Apply and wrapped in
            // FuncEx.Try<Exception> before FuncEx.Do runs it. The timeout is read again on every
            // call from the current address.
            await FuncEx.Do(
                FuncEx.Try<Exception>(
                    FuncEx.Apply(
                        FuncEx.Make<string, CrashModel>(model => _apiRequestService.DoRequest<string>(address, model, default(CancellationToken), TimeOut(address))), 
                        crashModel)));
        }

        private TimeSpan TimeOut(ServiceAddress address)
        {
            return _requestSettings.GetRequestTimeout(address.ServiceName, address.RestPath);
        }
    }
}
