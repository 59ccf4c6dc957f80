/*
 * Picks the payment page that matches the exchange screen's state, gems or lives, and has the
 * loader download it into a popup scene node. Execution runs through LoadResources to one of two
 * handlers. Each handler checks the holder before it asks the loader for anything, and it returns
 * null whenever there is no usable page.
 */
using Pulse.Scene;

using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Common.Downloading.Loaders;
using BelviRen.Lobby.Exchange;
using BelviRen.Social.Operations;

namespace BelviRen.Common.Social.Operations
{
	internal class LoadPaymentPageResourcesOperation : BaseAsyncOperation<Node>
	{
		private readonly ExchangeScreen.State _exchangeState;
		private readonly IPaymentPageResourceLoader _paymentPageResourceLoader;
		private readonly IPaymentPageHolder _paymentPageHolder;

		public LoadPaymentPageResourcesOperation
			(
				ExchangeScreen.State exchangeState,
				IPaymentPageResourceLoader paymentPageResourceLoader,
				IPaymentPageHolder paymentPageHolder
			)
		{
			_exchangeState = exchangeState;
			_paymentPageResourceLoader = paymentPageResourceLoader;
			_paymentPageHolder = paymentPageHolder;
		}

		protected override async Task<Node> InternalExecuteWithResult(CancellationToken token)
		{
			Node resource = await LoadResources();
			return resource;
		}

		private async Task<Node> LoadResources()
		{
			// Any state other than Gems or Lives falls to the default branch and returns null, so
			// callers must handle a null node.
			switch (_exchangeState)
			{
				case ExchangeScreen.State.Gems:
					return await HandleGems();
				case ExchangeScreen.State.Lives:
					return await HandleLives();
				default:
					return null;
			}
		}

		private async Task<Node> HandleGems()
		{
			// The page must exist, its image list must be non-null and the first entry must be
			// non-null. An empty list makes FirstOrDefault return null, which also ends with null.
			// The first image is only checked; the loader receives the whole page.
			if (!_paymentPageHolder.HasGemsPaymentPage || _paymentPageHolder.GemsPaymentPage.ImageList == null)
			{
				return null;
			}

			var res = _paymentPageHolder.GemsPaymentPage.ImageList.FirstOrDefault();
			if (res == null)
			{
				return null;
			}

			return await _paymentPageResourceLoader.DownloadAndCreatePopupNode(_paymentPageHolder.GemsPaymentPage);
		}

		private async Task<Node> HandleLives()
		{
			if (!_paymentPageHolder.HasLivesPaymentPage || _paymentPageHolder.LivesPaymentPage.ImageList == null)
			{
				return null;
			}

			var res = _paymentPageHolder.LivesPaymentPage.ImageList.FirstOrDefault();
			if (res == null)
			{
				return null;
			}

			return await _paymentPageResourceLoader.DownloadAndCreatePopupNode(_paymentPageHolder.LivesPaymentPage);
		}
	}
}
