/*
 * Runs an in-app purchase as a chain of steps: look up the store product, open a transaction on
 * the server, start the native store transaction, then confirm it with the server. Each step that
 * fails tells the situations facade and ends the purchase, and lifecycle events report each step's
 * outcome to listeners. If the native step is canceled or fails, the server transaction opened
 * before it is cancelled. Transactions that the transaction manager recovers go through the same
 * server confirmation without product or server transaction data, and their results are raised
 * through OnRecoveryFinished. Inititalize must run before recoveries can be handled, and Dispose
 * undoes it.
 */
using System;
using System.Threading.Tasks;
using BelviRen.Common;
using BelviRen.Common.Payments.Models;
using BelviRen.Network;
using BelviRen.Payments.Exceptions;
using BelviRen.Social.Network.Api.Payment;
using BelviRen.Social.Network.Api.Payment.Dto;
using BelviRen.Social.Services;
using BelviRen.Utils;

namespace BelviRen.Payments
{
    public class PaymentService : IPaymentService, ITransactionLifecycle, IDisposable
    {
        /// <summary>
        /// Every event starts with an empty handler, so raising it with no subscribers does not
        /// throw.
        /// </summary>
        public event Action OnStartPurchase = () => { };

        public event Action<TransactionStatus, IProduct> OnProductReceived = (p, t) => { };

        public event Action<TransactionStatus, IProduct> OnServerTransactionReceived = (p, t) => { };

        public event Action<TransactionStatus, IProduct> OnNativeTransactionReceived = (p, t) => { };

        public event Action<TransactionStatus, IProduct> OnFinishPurchase = (p, t) => { };

        public event Action<FinishPurchseResult> OnRecoveryFinished = param => { };

        private readonly ITransactionManager _transactionManager;
        private readonly IProductStore _productStore;
        private readonly IPaymentSituationsFacade _situationsFacade;
        private readonly ISessionHolder _sessionHolder;
        private readonly PaymentApiService _apiService;

        public PaymentService(ITransactionManager transactionManager, IProductStore productStore,
            PaymentApiService apiService, IPaymentSituationsFacade situationsFacade, ISessionHolder sessionHolder)
        {
            _transactionManager = transactionManager;            
            _productStore = productStore;
            _situationsFacade = situationsFacade;
            _apiService = apiService;
            _sessionHolder = sessionHolder;
        }

        public void Inititalize()
        {
            // Subscribing before Initialize lets any recovery raised during initialization reach
            // the handler.
            _transactionManager.TransactionRecovered += OnTransactionRecovered;
            _transactionManager.Initialize();
        }

        public void Deinitialize()
        {
            // Teardown runs in the reverse order of Inititalize.
            _transactionManager.Deinitialize();
            _transactionManager.TransactionRecovered -= OnTransactionRecovered;
        }

        /// <summary>
        /// Confirms a recovered transaction with the server and raises OnRecoveryFinished with the
        /// result. Product and server transaction id are left null, so the request carries no
        /// currency or server transaction id.
        /// </summary>
        private async void OnTransactionRecovered(IPaymentTransaction transaction)
        {
            var purchaseStore = await FinichPurchase(transaction);
            OnRecoveryFinished(purchaseStore);
        }
        

        /// <summary>
        /// Returns Failed, Canceled or the server's final status. Each stage's event is raised
        /// before its failure check, so listeners see the failed stage too.
        /// </summary>
        public async Task<PaymentStatus> Purchase(PaymentOption paymentOption, PaymentSource source, long featureId)
        {
            // The facade is told and Failed is returned before OnStartPurchase, so no events fire
            // when payments are unavailable.
            if (!_transactionManager.CanMakePayments)
            {
                await _situationsFacade.CanNotMakePayments();
                return PaymentStatus.Failed;
            }
            
            OnStartPurchase();
            var product = await GetProduct(paymentOption.ProviderProductId);
          
            
            OnProductReceived(product.HasValue ? TransactionStatus.Success : TransactionStatus.Failed, product.Value);
            
            if (!product.HasValue)
            {
                return PaymentStatus.Failed;
            }
            
            // The request built here supplies the server transaction id that the later cancel and
            // finish calls use.
            var startPurchaseResult = await StartPurchase(CreateRequest(paymentOption,source, featureId));
            
            OnServerTransactionReceived(startPurchaseResult.HasValue ? TransactionStatus.Success : TransactionStatus.Failed, product.Value);

            if (!startPurchaseResult.HasValue)
            {
                return PaymentStatus.Failed;
            }
            
            // Stays null when the user cancels, because the assignment never completes.
            Maybe<IPaymentTransaction> transaction = null;

            bool isCanceled = false;

            try
            {
                transaction = await StartTransaction(product.Value);
            }
            catch (UserCanceledException)
            {
                isCanceled = true;
            }

            // isCanceled is tested first, so the null transaction left by a cancel is never read.
            OnNativeTransactionReceived(isCanceled ? TransactionStatus.Canceled : transaction.HasValue ? TransactionStatus.Success : TransactionStatus.Failed, product.Value);
            
            if (isCanceled || !transaction.HasValue)
            {
                // The server transaction opened earlier is cancelled whether the user canceled or
                // the native step failed, and the returned status tells the two cases apart.
                await CancelPurchase(startPurchaseResult.Value.TransactionId);
                return isCanceled?PaymentStatus.Canceled : PaymentStatus.Failed;
            }

            var finishPurchseResult = await FinichPurchase(transaction.Value, product.Value, startPurchaseResult.Value.TransactionId);
            
            // Any status other than Failed is reported to listeners as Success.
            OnFinishPurchase(finishPurchseResult.Status == PaymentStatus.Failed ? TransactionStatus.Failed : TransactionStatus.Success, product.Value);

            return finishPurchseResult.Status;
        }

        /// <summary>
        /// The session token is read at request time, and the source is sent as its description
        /// text.
        /// </summary>
        private StartPurchaseRequest CreateRequest(PaymentOption paymentOption, PaymentSource source, long featureId)
        {
            return new StartPurchaseRequest()
            {
                Session = _sessionHolder.SessionToken,
                PaymentOptionId = paymentOption.Id,
                Source = source.GetDescription(),
                FeatureId = featureId,
            };
        }

        /// <summary>
        /// Try names the exception types passed to FuncEx. An empty result means the lookup failed,
        /// and the facade is told before it is returned.
        /// </summary>
        private async Task<Maybe<IProduct>> GetProduct(string productId)
        {
            var product = await FuncEx
                .Make(() => _productStore.GetProductAsync(productId))
                .Try<IProduct, ProductRequestException>()
                .Do();

            if (!product.HasValue)
            {
                await _situationsFacade.GetProductError();
            }

            return product;
        }

        /// <summary>
        /// Follows the same pattern as GetProduct for the server call that opens a purchase
        /// transaction. The Try list covers cancellation, server, parsing and connectivity
        /// exceptions.
        /// </summary>
        private async Task<Maybe<PurchaseTransaction>> StartPurchase(StartPurchaseRequest request)
        {
            var purchaseTransactionResult = await FuncEx
                .Make(() => _apiService.StartPurchase(request))
                .Try<PurchaseTransaction, System.Threading.Tasks.TaskCanceledException>()
                .Try<PurchaseTransaction, StartPaymentTransactionException>()
                .Try<PurchaseTransaction, ParseException>()
                .Try<PurchaseTransaction, ServerException>()
                .Try<PurchaseTransaction, NoInternetException>()
                .Do();

            if (!purchaseTransactionResult.HasValue)
            {
                await _situationsFacade.StartServerTransactionError();
            }

            return purchaseTransactionResult;
        }
		
        /// <summary>
        /// An empty result here is treated as a failure. A UserCanceledException is not in the Try
        /// list, and Purchase catches it around this call.
        /// </summary>
        private async Task<Maybe<IPaymentTransaction>> StartTransaction(IProduct product)
        {
            var startTransactionResult = await FuncEx
                .Make(() => _transactionManager.StartTransaction(product))
                .Try<IPaymentTransaction, PurchaseException>()
                .Do();

            if (!startTransactionResult.HasValue)
            {
                await _situationsFacade.StartPaymentTransactionError();
            }

            return startTransactionResult;
        }

        /// <summary>
        /// Used both by Purchase and by recovery. The optional product and server id can be null,
        /// and the null-conditional reads then leave the currency fields null.
        /// </summary>
        private async Task<FinishPurchseResult> FinichPurchase(IPaymentTransaction transaction, IProduct product = null, long? serverTransactionId = null)
        {
            var finishPurchaseRequest = new FinishPurchaseRequest()
            {
                Session = _sessionHolder.SessionToken,
                LocalCurrencyCode = product?.LocalCurrencyCode,
                LocalCurrencyAmount = product?.LocalCurrencyAmount,
                TransactionId = serverTransactionId,
                Signature = transaction.Signature,
                PurchaseValidationInfo = transaction.ValidationInfo
            };
            
            Func<System.Threading.Tasks.Task<FinishedPurchase>> func = () => _apiService.FinishPurchase(finishPurchaseRequest);
            
            Maybe<FinishedPurchase> finishedPurchaseStore ;

            // VerifyTransactionLaterException is caught outside the FuncEx chain. It returns
            // Failed without telling the facade and without finishing the native transaction.
            try
            {
                 finishedPurchaseStore = await FuncEx
                    .Make(func)
                    .Try<FinishedPurchase, System.Threading.Tasks.TaskCanceledException>()
                    .Try<FinishedPurchase, FinishPaymentTransactionException>()
                    .Try<FinishedPurchase, ParseException>()
                    .Try<FinishedPurchase, ServerException>()
                    .Try<FinishedPurchase, NoInternetException>()
                    .Do();
            }
            catch (VerifyTransactionLaterException)
            {
                return new FinishPurchseResult
                {
                    Status = PaymentStatus.Failed
                };
            }
            
            // A failed server confirmation also leaves the native transaction unfinished.
            if (!finishedPurchaseStore.HasValue)
            {
                await _situationsFacade.FinishServerTransactionError();
                return new FinishPurchseResult
                {
                    Status = PaymentStatus.Failed        
                };
            }

           // The native transaction is finished only after the server has confirmed the purchase.
           transaction.Finish();
           // A missing item value is shown as 0.
           await _situationsFacade.PaymentCompleted(NumberFormatter.Format(finishedPurchaseStore.Value.PurchaseTransaction.PurchaseItemValue ?? 0));
            
            return new FinishPurchseResult
            {
                Status = finishedPurchaseStore.Value.PurchaseTransaction.Status.GetValueFromDescription<PaymentStatus>(),
                Transaction = finishedPurchaseStore.Value.PurchaseTransaction,
                UserInfo = finishedPurchaseStore.Value.User
            };
        }
        
        /// <summary>
        /// The cancel result is discarded. Only NoInternetException is named to FuncEx here.
        /// </summary>
        private async Task CancelPurchase(long? serverTransactionId)
        {
            var request = new Social.Network.Api.Payment.Dto.CancelPurchaseRequest()
            {
                Session = _sessionHolder.SessionToken,
                PurchaseTransactionId = serverTransactionId
            };

            await FuncEx
                .Make(() => _apiService.CancelPurchase(request))
                .Try<string, NoInternetException>()
                .Do();
        }

        /// <summary>
        /// Disposing detaches the recovery handler and deinitializes the transaction manager.
        /// </summary>
        public void Dispose()
        {
            Deinitialize();
        }
    }
}
