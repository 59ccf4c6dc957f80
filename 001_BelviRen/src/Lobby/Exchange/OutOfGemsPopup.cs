/*
 * Offers a single real-money gem package sized for a requested gem count. Initialize picks the
 * package from the payment page when one is loaded, otherwise from the config, and shows its count
 * and price. OnBuy then starts a PurchaseOperation with that option and closes once it completes.
 */
using System.Globalization;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Menu;
using BelviRen.Social.Network.Api.Payment.Dto;
using BelviRen.Social.Operations;
using BelviRen.Utils;
namespace BelviRen.Lobby.Exchange
{
	internal class OutOfGemsPopup : Screen
	{
		private Profile _profile;
		private CurrenciesConfig _currenciesConfig;
		private ButtonNode _buy;
		private TextRendererNode _price;
		private TextRendererNode _gems;
		private readonly IOperationExecutor _operationExecutor;
		private readonly IPaymentPageHolder _paymentPageHolder;
		private PaymentOption _paymentOption;

		internal OutOfGemsPopup(IOperationExecutor operationExecutor, IPaymentPageHolder paymentPageHolder)
		{
			_operationExecutor = operationExecutor;
			_paymentPageHolder = paymentPageHolder;
		}

		protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
		{
			return menuNodesFactory.CreateOutOfGemsPopupNode();
		}

		protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
		{
			menuNodesFactory.DestroyOutOfGemsPopupNode(node);
		}

		protected override void InitializeControls(Node node)
		{
			base.InitializeControls(node);

			_buy = node.FindById<ButtonNode>("okBtn");
			_buy.Clicked += OnBuy;

			_gems = node.FindById<TextRendererNode>("buy_gems");
			_price = _buy.FindById<TextRendererNode>("price");
		}

		/// <summary>
		/// Uses the option chosen in Initialize, so Initialize must run before the button can be
		/// pressed; the popup closes after the awaited purchase, whatever its result.
		/// </summary>
		private async void OnBuy()
		{
			SoundsCommon.PlayButtonClick();
			await _operationExecutor.StartOperation<PurchaseOperation>(_paymentOption);

			FireClose();
		}

		public void Create(MenuNodesFactory menuNodesFactory, Profile profile, CurrenciesConfig currenciesConfig)
		{
			_profile = profile;
			_currenciesConfig = currenciesConfig;
			Create(menuNodesFactory, null);
		}

		public void Initialize(int count)
		{
			// Both sources end as a PaymentOption, so ToGem yields one shape for display and the
			// same object is bought.
			_paymentOption = _paymentPageHolder.HasPaymentPage ? _paymentPageHolder.PaymentPage.GetGemsPackage(count) : _currenciesConfig.GetGemsPackage(count).ToPaymentOption();
			var item = _paymentOption.ToGem();
			_gems.EditedLine.Text = item.Count.ToCommaSeparatedString();
			// The invariant culture keeps a dot decimal separator regardless of locale.
			_price.EditedLine.Text = item.Price.ToString(CultureInfo.InvariantCulture);
		}
	}
}
