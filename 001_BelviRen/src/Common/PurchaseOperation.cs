/*
 * Runs one gem purchase for a payment option while a loading screen with a store-waiting message
 * is shown. A negative option id shows a popup and buys nothing. Otherwise the payment service is
 * asked to buy, tagged with the current payment page id. A completed or probably completed result
 * adds the option's end value in gems to the profile, and the profile is then saved and sent to
 * the social service whatever the outcome. A separate payment-service callback reports successful
 * transactions to AppsFlyer.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Lobby;
using BelviRen.Menu;
using BelviRen.Payments;
using BelviRen.Social.Network.Api.Payment.Dto;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;
using BelviRen.Social.Services.AppsFlyerService.Events;
using BelviRen.Social.Utils;

namespace BelviRen.Common
{
	public class PurchaseOperation : BaseAsyncOperation
	{
		private readonly IPaymentService _paymentService;
		private readonly PaymentOption _paymentOption;
		private readonly ILoadingScreen _loadingScreen;
		private readonly IFoggingScreen _foggingScreen;
		private readonly IUserInfoHolder _userInfo;
		private readonly ISocialService _socialService;
		private readonly IPaymentPageHolder _paymentPageHolder;
		private readonly IScreenShower _screenShower;
		private readonly MenuNodesFactory _menuNodesFactory;
		private readonly IAppsFlyerService _appsFlyerService;

		public PurchaseOperation(PaymentOption paymentOption, IPaymentPageHolder paymentPageHolder, IPaymentService paymentService, ILoadingScreen loadingScreen, IFoggingScreen foggingScreen, IUserInfoHolder userInfo, ISocialService socialService, IScreenShower screenShower, MenuNodesFactory menuNodesFactory, IAppsFlyerService appsFlyerService)
		{
			_appsFlyerService = appsFlyerService;
			_paymentService = paymentService;
			_paymentOption = paymentOption;
			_loadingScreen = loadingScreen;
			_userInfo = userInfo;
			_socialService = socialService;
			_paymentPageHolder = paymentPageHolder;
			_foggingScreen = foggingScreen;
			_screenShower = screenShower;
			_menuNodesFactory = menuNodesFactory;
			// Subscribing here puts the analytics callback in place before InternalExecute can
			// start a purchase.
			_paymentService.OnFinishPurchase += OnFinishPurchase;

		}

		private void OnFinishPurchase(TransactionStatus status, IProduct product)
		{
			if (status == TransactionStatus.Success)
			{
				// Only a successful transaction is tracked, with the product's local price,
				// product id and currency code, and the option's end value as the gem count.
				_appsFlyerService.TrackEvent(new PurchaseEvent((float)product.LocalCurrencyAmount, "gems", product.ProductId, product.LocalCurrencyCode, (int)_paymentOption.EndValue.Value));
			}
		}

		protected async override Task InternalExecute(CancellationToken token)
		{
			// Disposing at the end of the using block hides the loading screen on every exit,
			// including the early return for a negative id.
			using (var loadingShower = new LoadingShower(_loadingScreen, _foggingScreen).WithWaitingForStoreMsg())
			{
				if (_paymentOption.Id < 0)
				{
					await new PaymentPopup(_screenShower, _menuNodesFactory).Show("thereAreNo.scene");
					return;
				}

				// With no payment page held, -1 is sent as the page id.
				long paymentPageId = _paymentPageHolder.HasPaymentPage ? _paymentPageHolder.PaymentPage.Id.Value : -1;

				var paymentStatus = await _paymentService.Purchase(_paymentOption, PaymentSource.PaymentPage, paymentPageId).ConfigureAwait(false);
				if (paymentStatus == PaymentStatus.Completed || paymentStatus == PaymentStatus.ProbablyCompleted)
				{
					_userInfo.Profile.AddGems((int)_paymentOption.EndValue, true);
				}

				_userInfo.SaveProfile();
				await _socialService.SendProfile();
			}
		}
	}
}
