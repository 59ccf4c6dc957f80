/*
 * Fetches personal offers, hands them to the offers manager and starts caching their resources,
 * all behind a client feature flag. The static IsFirstStart flag is shared by every instance, so
 * only the first successful pass in the process calls Init and later passes call Refresh.
 * Exceptions raised inside the try block are logged and not rethrown.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MetroLog;
using BelviRen.Common.Downloading.Loaders;
using BelviRen.Network;
using BelviRen.Social.Network.Api.Payment.Dto;
using BelviRen.Social.Operations;

namespace BelviRen.Common.Social.Operations.PersonalOffers
{
	public class UpdatePersonalOffersOperation : BaseAsyncOperation
	{
		private readonly IPaymentPageService _paymentPageService;
		private readonly IClientProperties _clientProperties;
		private readonly BelviRen.Common.PersonalOffers.IPersonalOffersManager _personalOffersManager;
		private readonly IPersonalOfferResourceLoader _personalOfferResourceLoader;

		private static readonly ILogger Log = LogManagerFactory.DefaultLogManager.GetLogger<UpdatePersonalOffersOperation>();
		
		/// <summary>
		/// Cleared only after Init returns. A failed first fetch or an Init that throws leaves the
		/// next run calling Init again.
		/// </summary>
		private static bool IsFirstStart = true;

		public UpdatePersonalOffersOperation(IPaymentPageService paymentPageService,
			IClientProperties clientProperties,
			BelviRen.Common.PersonalOffers.IPersonalOffersManager personalOffersManager,
			IPersonalOfferResourceLoader personalOfferResourceLoader)
		{
			_paymentPageService = paymentPageService;
			_clientProperties = clientProperties;
			_personalOffersManager = personalOffersManager;
			_personalOfferResourceLoader = personalOfferResourceLoader;
		}
		
		protected override async Task InternalExecute(CancellationToken token)
		{
			// The feature check passes true as the fallback value.
			if (_clientProperties.Get("features.personalOffers.enabled", true)) 
			{
				try
				{
					// ConfigureAwait(false) means the manager and loader calls below may run off
					// the caller's synchronization context.
					PersonalOfferResponse response = await _paymentPageService.ListPersonalOffers().ConfigureAwait(false);
					
					if(IsFirstStart)
					{
						_personalOffersManager.Init(response);
						IsFirstStart = false;
					}
					else
					{
						_personalOffersManager.Refresh(response);
					}

					// A null offer list skips both cleanup and downloading. Cleanup receives the
					// full current list before any new load starts.
					if (response.PersonalOffers != null) {
						
						_personalOfferResourceLoader.CleanupCache(response.PersonalOffers);
						
						StartDownloading(response.PersonalOffers);
					}
				}
				catch (System.Exception e)
				{
					Log.Error("Exception during loading personal offers", e);
				}
			}
		}

		private void StartDownloading(List<PersonalOffer> offers)
		{
			foreach(var offer in offers)
			{
				_personalOfferResourceLoader.StartLoadingResource(offer);
			}
		}
	}
}
