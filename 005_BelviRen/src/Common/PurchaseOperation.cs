/*
 * Runs an in-app purchase of a gems or lives payment option and returns whether it completed. The
 * option type is resolved once in the constructor, so an unsupported type fails when the operation
 * is built. During execution a loading screen stays shown while MakePurchase attaches
 * OnFinishPurchase to the payment service, awaits the purchase and detaches it. A completed
 * purchase credits the profile, saves and sends it, and then starts a profile sync. Statuses that
 * are neither successful nor cancelled show a popup scene.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Lobby;
using BelviRen.Lobby.Exchange;
using BelviRen.Menu;
using BelviRen.Payments;
using BelviRen.Social.Network.Api.Payment.Dto;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;
using BelviRen.Social.Utils;
using ISocialService = BelviRen.Social.Services.ISocialService;
using AppsFlyerService = BelviRen.Social.Services.AppsFlyerService;

namespace BelviRen.Common
{
    public class PurchaseOperation : BaseAsyncOperation<bool>
    {
        private readonly IPaymentService _paymentService;
        private readonly PaymentOption _paymentOption;
        private readonly IUserInfoHolder _userInfo;
        private readonly ISocialService _socialService;
        private readonly PurchaseTrackingData _trackingData;
        private readonly ILoadingScreen _loadingScreen;
        private readonly IPaymentPageHolder _paymentPageHolder;
        private readonly IScreenShower _screenShower;
        private readonly MenuNodesFactory _menuNodesFactory;
        private readonly IAppsFlyerService _appsFlyerService;
        private readonly IOperationExecutor _operationExecutor;
        private const string NoSuchPaymentOptionScene = "thereAreNo.scene";
        private readonly OptionType _optionType;
        public const string GemsOptionType = "gems";
        public const string LivesOptionType = "lives";

        public PurchaseOperation(PaymentOption paymentOption, PurchaseTrackingData trackingData, IPaymentPageHolder paymentPageHolder,
                                 IPaymentService paymentService, ILoadingScreen loadingScreen, IUserInfoHolder userInfo,
                                 ISocialService socialService, IScreenShower screenShower, MenuNodesFactory menuNodesFactory, IAppsFlyerService appsFlyerService, IOperationExecutor operationExecutor)
        {
            _appsFlyerService = appsFlyerService;
            _paymentService = paymentService;
            _paymentOption = paymentOption;
            _trackingData = trackingData;
            _loadingScreen = loadingScreen;
            _userInfo = userInfo;
            _socialService = socialService;
            _paymentPageHolder = paymentPageHolder;
            _screenShower = screenShower;
            _menuNodesFactory = menuNodesFactory;
            _operationExecutor = operationExecutor;

            _optionType = GetOptionType(_paymentOption);
        }

        /// <summary>
        /// Maps the option's type string to OptionType. Any value other than the two public
        /// constants throws ArgumentException, and the constructor lets that exception escape.
        /// </summary>
        private OptionType GetOptionType(PaymentOption option)
        {
            switch (option.Type)
            {
                case LivesOptionType:
                    return OptionType.Lives;
                case GemsOptionType:
                    return OptionType.Gems;
                default:
                    throw new ArgumentException(string.Format("The payment option you've provided doesn't have supported option type. Option id: {0}. Option type: {1}", option.Id, option.Type));
            }
        }

        /// <summary>
        /// Handler for the payment service's finish event, attached only while MakePurchase runs.
        /// It sends the analytics purchase event only for Success, using the local price as a float
        /// and the option's end value as an int.
        /// </summary>
        private void OnFinishPurchase(TransactionStatus status, IProduct product)
        {
            if (status == TransactionStatus.Success)
            {
                _appsFlyerService.TrackEvent(new AppsFlyerService.Events.PurchaseEvent((float)product.LocalCurrencyAmount, _paymentOption.Type, product.ProductId, product.LocalCurrencyCode, (int)_paymentOption.EndValue.Value));
            }
        }

        protected override async Task<bool> InternalExecuteWithResult(CancellationToken token)
        {
            // Set when the option id is not positive. It forces purchaseCompleted to false
            // whatever status the payment service returns.
            bool error = false;
            using(var loadingShower = _loadingScreen.StartShowing())
            {
                var paymentPageId = GetPaymentPageId();
                var paymentOptionId = _paymentOption.Id;
                if(paymentOptionId <= 0)
                {
                    error = true;
                    new PaymentPopup(_screenShower, _menuNodesFactory).Show(NoSuchPaymentOptionScene);
                }

                var paymentStatus = await MakePurchase();
                // ProbablyCompleted also passes IsSuccessful, so it is treated as a completed
                // purchase.
                var purchaseCompleted = paymentStatus.IsSuccessful() && !error;

                // Branch order matters here. A cancelled status never shows the generic popup, so
                // the MarketError check is reached only for cancelled statuses or for completed
                // purchases without the error flag.
                if (!paymentStatus.IsCancelled() && (!purchaseCompleted || error))
                {
                    new PaymentPopup(_screenShower, _menuNodesFactory).Show(NoSuchPaymentOptionScene);
                }
                else if (paymentStatus.HasFlag(PaymentStatus.MarketError))
                {
                    new PaymentPopup(_screenShower, _menuNodesFactory).Show("paymentCancel.scene");
                }

                // The order is to credit the item, save locally, await the profile send, and then
                // start SyncUserProfileOperation without awaiting it.
                if(purchaseCompleted)
                {
                    AddItem();
                    await UpdateProfile();

                    _operationExecutor.StartOperation<SyncUserProfileOperation>();
                }
                return purchaseCompleted;
            }
        }

        /// <summary>
        /// The finally block detaches the handler even if Purchase throws, so it is not left
        /// attached to the service after this operation. ConfigureAwait(false) affects only this
        /// method's continuation; the caller's own await still resumes on its captured context.
        /// </summary>
        private async Task<PaymentStatus> MakePurchase()
        {
            _paymentService.OnFinishPurchase += OnFinishPurchase;
            try
            {
                return await _paymentService.Purchase(_paymentOption, _trackingData).ConfigureAwait(false);
            }
            finally
            {
                _paymentService.OnFinishPurchase -= OnFinishPurchase;
            }
        }

        /// <summary>
        /// The default branch cannot be reached, because the constructor leaves only Gems or Lives
        /// in _optionType or throws. The same holds for AddItem, which has no default case.
        /// </summary>
        private long GetPaymentPageId()
        {
            switch(_optionType)
            {
                case OptionType.Gems:
                    return _paymentPageHolder.GetGemsPaymentPageId();
                case OptionType.Lives:
                    return _paymentPageHolder.GetLivesPaymentPageId();
                default:
                    return -1;
            }
        } 

        private void AddItem()
        {
            switch(_optionType)
            {
                case OptionType.Lives:
                    AddLives();
                    break;
                case OptionType.Gems:
                    AddGems();
                    break;
            }
        }

        private void AddLives()
        {
            // The credited amount is EndValue cast to int, the same number that OnFinishPurchase
            // reports to analytics.
            _userInfo.Profile.AddLives((int)_paymentOption.EndValue.Value, true);
        }

        private void AddGems()
        {
            _userInfo.Profile.AddGems((int)_paymentOption.EndValue.Value, true);
        }

        private async Task UpdateProfile()
        {
            _userInfo.SaveProfile();
            await _socialService.SendProfile();
        }
    }
}
