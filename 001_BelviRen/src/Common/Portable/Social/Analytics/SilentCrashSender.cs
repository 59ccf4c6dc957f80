/*
 * Uploads a CrashModel as a POST to the "crashes/upload" path under a URI derived from the app id.
 * The model is serialized through an ApiRequestService built from the injected form serializer and
 * HTTP client factory.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using BelviRen.Common.Portable.Social.Analytics.Models;
using BelviRen.Network;

namespace BelviRen.Common.Portable.Social.Analytics {
	public class SilentCrashSender : ISilentCrashSender {
		private const string HttpMethod = "POST";
		private readonly string _silentCrashUri;
		private readonly ApiRequestService _apiRequestService;

		public SilentCrashSender(IFormSerializer serializer, IHttpClientFactory httpFactory, string appId) {
			_silentCrashUri = NetworkConfig.GetSilentCrashUri(appId);
			_apiRequestService = new ApiRequestService(serializer, httpFactory);
		}

		public async Task SendCrash(CrashModel crashModel) {
			var address = new ServiceAddress(_silentCrashUri, "crashes/upload", HttpMethod);
			// The request is wrapped as a function, bound to the model by Apply, and passed
			// through Try<Exception> before Do runs it and it is awaited.
			var send = FuncEx.Make<string, CrashModel>(model => _apiRequestService.DoRequest<string>(address, model));
			await FuncEx.Do(FuncEx.Try<Exception>(FuncEx.Apply(send, crashModel)));
		}
	}
}
