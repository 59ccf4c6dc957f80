/*
 * Runs an in-app purchase through the store, the game server and the native payment layer, and
 * finishes transactions the manager recovers later. Purchase gets the product, opens a server
 * transaction, starts the native transaction and then finishes it on the server, returning early
 * with Failed or Canceled at any empty step. Each helper reports an empty result through the
 * situations facade, and hooks for each stage and analytics events let listeners follow progress.
 * Inititalize must run before recovered transactions are handled, and Deinitialize or Dispose
 * detaches that handler.
 */
using System;
using System.Threading.Tasks;
using BelviRen.Network;
using BelviRen.Payments.Exceptions;
using BelviRen.Social.Network.Api.Payment.Dto;
using BelviRen.Network.Utils;
using BelviRen.Social.Analytics;
using BelviRen.Social.Services;
using BelviRen.Common.Social.Analytics;
using BelviRen.Common.Social.Analytics.Events;
using BelviRen.Common;

namespace BelviRen.Payments
{
	public class PaymentService : IPaymentService, IDisposable, ITransactionLifecycle
	{
		private readonly ITransactionManager _transactionManager;
		private readonly IProductStore _productStore;
		private readonly IPaymentSituationsFacade _situationsFacade;
		private readonly ISessionHolder _sessionHolder;
		private readonly IAnalyticsService _analyticsService;
		private readonly IGenericEventsFactory _eventsFactory;
		private readonly PaymentApiService _apiService;

		/// <summary>
		/// The events start with empty handlers, so they can be raised without a null check even
		/// when nobody has subscribed.
		/// </summary>
		public event Action OnStartPurchase = () => {};
		public event Action<TransactionStatus, IProduct> OnProductReceived = (a, b) => {};
		public event Action<TransactionStatus, IProduct> OnServerTransactionReceived = (a, b) => {};
		public event Action<TransactionStatus, IProduct> OnNativeTransactionReceived = (a, b) => {};
		public event Action<TransactionStatus, IProduct> OnFinishPurchase = (a, b) => {};
		public event Action<FinishPurchseResult> OnRecoveryFinished = (a) => {};

		public PaymentService(ITransactionManager transactionManager, IProductStore productStore, PaymentApiService apiService, 
			IPaymentSituationsFacade situationsFacade, ISessionHolder sessionHolder, IAnalyticsService analyticsService,  IGenericEventsFactory eventsFactory)
		{
			_transactionManager = transactionManager;
			_productStore = productStore;
			_situationsFacade = situationsFacade;
			_apiService = apiService;
			_sessionHolder = sessionHolder;
			_analyticsService = analyticsService;
			_eventsFactory = eventsFactory;

		}

		public void Inititalize()
		{
			// Subscribing before Initialize means any recovery the manager raises during
			// initialization is already handled.
			_transactionManager.TransactionRecovered += OnTransactionRecovered;
			_transactionManager.Initialize();
		}

		public void Deinitialize()
		{
			// This is the reverse of Inititalize: the manager is shut down first and the handler
			// is detached afterwards.
			_transactionManager.Deinitialize();
			_transactionManager.TransactionRecovered -= OnTransactionRecovered;
		}

		/// <summary>
		/// Recovered transactions are finished with no product and no server id, so the finish
		/// request carries null currency fields and a null TransactionId.
		/// </summary>
		private async void OnTransactionRecovered (IPaymentTransaction transaction)
		{
			FinishPurchseResult result = await FinishPurchase(transaction);
			OnRecoveryFinished(result);
		}

		public async Task<PaymentStatus> Purchase(PaymentOption paymentOption, PurchaseTrackingData purchaseTrackingData)
		{
			// If the device can't pay, the facade is awaited first and then Failed is returned,
			// before OnStartPurchase is raised.
			if (!_transactionManager.CanMakePayments)
			{
				await _situationsFacade.CanNotMakePayments();
				return PaymentStatus.Failed;
			}

			OnStartPurchase();

			Maybe<IProduct> maybeProduct = await GetProduct(paymentOption.ProviderProductId);
			OnProductReceived(maybeProduct.HasValue ? TransactionStatus.Success : TransactionStatus.Failed, maybeProduct.Value);

			if (!maybeProduct.HasValue)
			{
				return PaymentStatus.Failed;
			}

			// The server transaction is opened only after the product lookup succeeds, and its
			// TransactionId is reused for both cancel and finish.
			Maybe<BelviRen.Social.Network.Api.Payment.Dto.PurchaseTransaction> maybeServerTransaction = await StartPurchase(CreateRequest(paymentOption, purchaseTrackingData.Source, purchaseTrackingData.FeatureId));
			OnServerTransactionReceived(maybeServerTransaction.HasValue ? TransactionStatus.Success : TransactionStatus.Failed, maybeProduct.Value);

			if (!maybeServerTransaction.HasValue)
			{
				return PaymentStatus.Failed;
			}

			//native transaction should be closed in method FinishPurchase.
			//this is used to prevent resouce leaks if user close app before finish transaction.
			var purchaseEvent = new PurchaseEventCreator(purchaseTrackingData, maybeProduct.Value, maybeServerTransaction.Value, _eventsFactory);
			_analyticsService.TrackEvent(purchaseEvent.CreatePurchaseEvent(GenericEvent.EventValue.Started));

			Maybe<IPaymentTransaction> maybeTransaction = null;
			// Only UserCanceledException is caught here, so any other exception from
			// StartTransaction leaves Purchase and skips the cancel step.
			bool userCanceledTransaction = false;

			try
			{
				maybeTransaction = await StartTransaction(maybeProduct.Value);
			}
			catch (UserCanceledException)
			{
				userCanceledTransaction = true;
			}

			// When the user cancels, maybeTransaction stays null, but the conditional checks
			// userCanceledTransaction first and never reads it.
			OnNativeTransactionReceived(userCanceledTransaction ? TransactionStatus.Canceled : maybeTransaction.HasValue ? TransactionStatus.Success : TransactionStatus.Failed, maybeProduct.Value);

			if (userCanceledTransaction || !maybeTransaction.HasValue)
			{
				// A native step that fails or is canceled closes the server transaction opened
				// above, and a Cancelled event is logged for both cases.
				await CancelPurchase(maybeServerTransaction.Value.TransactionId);
				_analyticsService.TrackEvent(purchaseEvent.CreatePurchaseEvent(GenericEvent.EventValue.Cancelled));
				return userCanceledTransaction ? PaymentStatus.Canceled : PaymentStatus.Failed;
			}

			IPaymentTransaction transaction = maybeTransaction.Value;
			FinishPurchseResult finishResult = await FinishPurchase(transaction, maybeProduct.Value, maybeServerTransaction.Value.TransactionId);

			OnFinishPurchase(finishResult.Status == PaymentStatus.Failed ? TransactionStatus.Failed : TransactionStatus.Success, maybeProduct.Value);

			// A finish that ends in any status other than Failed counts as Finished here, and the
			// returned value is the status the server sent.
			_analyticsService.TrackEvent(finishResult.Status == PaymentStatus.Failed ? purchaseEvent.CreatePurchaseEvent(GenericEvent.EventValue.Failed, finishResult.ErrorMessage) :
				purchaseEvent.CreatePurchaseEvent(GenericEvent.EventValue.Finished));

			return finishResult.Status;
		}

		/// <summary>
		/// GetDescription turns the source enum into the string the server request expects.
		/// </summary>
		private StartPurchaseRequest CreateRequest (PaymentOption paymentOption, PaymentSource source, long featureId)
		{
			return new StartPurchaseRequest
			{
				Session = _sessionHolder.SessionToken,
				PaymentOptionId = paymentOption.Id,
				Source = source.GetDescription(),
				FeatureId = featureId

			};
		}

		private async Task<Maybe<IProduct>> GetProduct(string productId)
		{
			Maybe<IProduct> maybeProduct = await
					FuncEx.Do(FuncEx.Try<IProduct, ProductRequestException>(
						FuncEx.Make<IProduct> (() => _productStore.GetProductAsync(productId))));
			
			// An empty product result makes the facade show its product error before the caller
			// returns Failed.
			if (!maybeProduct.HasValue)
			{
				await _situationsFacade.GetProductError();
			}

			return maybeProduct;
		}

		private async Task<Maybe<BelviRen.Social.Network.Api.Payment.Dto.PurchaseTransaction>> StartPurchase(StartPurchaseRequest request)
		{
			Maybe<BelviRen.Social.Network.Api.Payment.Dto.PurchaseTransaction> res = await 
					FuncEx.Do (
					FuncEx.Try<BelviRen.Social.Network.Api.Payment.Dto.PurchaseTransaction, NoInternetException>(
					FuncEx.Try<BelviRen.Social.Network.Api.Payment.Dto.PurchaseTransaction, ServerException>(
					FuncEx.Try<BelviRen.Social.Network.Api.Payment.Dto.PurchaseTransaction, ParseException>(
					FuncEx.Try<BelviRen.Social.Network.Api.Payment.Dto.PurchaseTransaction, StartPaymentTransactionException>(
					FuncEx.Try<BelviRen.Social.Network.Api.Payment.Dto.PurchaseTransaction, TaskCanceledException>(
						FuncEx.Make<BelviRen.Social.Network.Api.Payment.Dto.PurchaseTransaction> (() => _apiService.StartPurchase(request))))))));

			// Every empty server result leads to the same StartServerTransactionError.
			if (!res.HasValue)
			{
				await _situationsFacade.StartServerTransactionError();
			}
			return res;		
		}

		private async Task<Maybe<IPaymentTransaction>> StartTransaction(IProduct product)
		{
			Maybe<IPaymentTransaction> transaction = await 
					FuncEx.Do(
					FuncEx.Try<IPaymentTransaction, PurchaseException>(
						FuncEx.Make<IPaymentTransaction> (() => _transactionManager.StartTransaction(product))));

			// An empty native result is reported through the facade; a user cancel is not caught
			// here and goes up to Purchase.
			if (!transaction.HasValue)
			{
				await _situationsFacade.StartPaymentTransactionError();
			}

			return transaction;
		}

		/// <summary>
		/// Purchase passes the product and server id, while recovery passes only the transaction,
		/// so the optional values decide which request fields are set.
		/// </summary>
		private async Task<FinishPurchseResult> FinishPurchase(IPaymentTransaction transaction, IProduct product = null, long? serverTransactionId = null)
		{
			FinishPurchaseRequest finishPurchaseRequest = new FinishPurchaseRequest
			{
				Session = _sessionHolder.SessionToken,
				LocalCurrencyCode = product != null ? product.LocalCurrencyCode : null,
				LocalCurrencyAmount = product != null ? product.LocalCurrencyAmount : default(double?),
				TransactionId = serverTransactionId,
				Signature = transaction.Signature,
				PurchaseValidationInfo = transaction.ValidationInfo
			};

			Maybe<FinishedPurchase> response = MaybeOperations.GetNothing<FinishedPurchase>();

			try
			{
				response = await FuncEx.Do(
					FuncEx.Try<FinishedPurchase, FinishPaymentTransactionException>(
					FuncEx.Try<FinishedPurchase, TaskCanceledException>(
					FuncEx.Try<FinishedPurchase, ServerException>(
					FuncEx.Try<FinishedPurchase, ParseException>(
					FuncEx.Try<FinishedPurchase, NoInternetException>(
						FuncEx.Make<FinishedPurchase> (() => _apiService.FinishPurchase(finishPurchaseRequest))))))));

			}
			catch (VerifyTransactionLaterException e)
			{
				// VerifyTransactionLaterException returns Failed right away with its message,
				// skips the facade and leaves the native transaction open.
				return new FinishPurchseResult { Status = PaymentStatus.Failed, ErrorMessage = e.Message };
			}

			if (!response.HasValue)
			{
				// This fixed message is what Purchase logs with the Failed analytics event.
				await _situationsFacade.FinishServerTransactionError();
				return new FinishPurchseResult { Status = PaymentStatus.Failed, ErrorMessage = "Finish server transaction error."};
			}

			// The native transaction is finished only after the server has answered, so a
			// transaction that fails here stays open for recovery.
			transaction.Finish();

			// A missing PurchaseItemValue is shown as 0 in the completion message.
			double purchaseItemValue = response.Value.PurchaseTransaction.PurchaseItemValue.HasValue ? response.Value.PurchaseTransaction.PurchaseItemValue.Value : 0;
			await _situationsFacade.PaymentCompleted(NumberFormatter.Format(purchaseItemValue));

			return new FinishPurchseResult
			{
				Status = response.Value.PurchaseTransaction.Status.GetValueFromDescription<PaymentStatus>(),
				Transaction = response.Value.PurchaseTransaction,
				UserInfo = response.Value.User
			};
		}

		private async Task CancelPurchase(long? serverTransactionId)
		{
			CancelPurchaseRequest request = new CancelPurchaseRequest
			{
				Session = _sessionHolder.SessionToken,
				PurchaseTransactionId = serverTransactionId
			};

			// The cancel response is awaited but never read, and CancelPurchase always completes
			// without a result for Purchase to check.
			Maybe<string> cancelResponse = await FuncEx.Do(
				                               FuncEx.Try<string, NoInternetException>(
					                               FuncEx.Make<string>(() => _apiService.CancelPurchase(request))));
		}


		/// <summary>
		/// Dispose does only what Deinitialize does.
		/// </summary>
		public void Dispose()
		{
			Deinitialize();
		}
	}
}
