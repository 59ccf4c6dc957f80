/*
 * Offers a Coins or Lives package for gems, and falls back to a real-money gem purchase when the
 * player has too few gems. Create stores the profile, config and currency, then opens the node
 * that matches the currency. Initialize fills the texts and sets _paymentOption only when gems are
 * short. OnBuy reads that choice: with an option it runs a PurchaseOperation, otherwise it trades
 * gems for the package and records an ExchangeEvent. In both cases it then closes the popup.
 */
using System;
using System.Globalization;
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Lobby.Shop;
using BelviRen.Menu;
using BelviRen.Social.Analytics;
using BelviRen.Social.Analytics.Events;
using BelviRen.Social.Network.Api.Payment.Dto;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;
using BelviRen.Utils;
namespace BelviRen.Lobby.Exchange
{
	internal class CurrencyPopup : Screen
	{
		private Node _price;
		private Node _moneyGemsObject;

		private Node _target;
		private ButtonNode _buy;

		private IUserInfoHolder _userInfoHolder;
		private IAnalyticsService _analyticsService;
		/// <summary>
		/// Token generated once per popup in Create and sent with each ExchangeEvent this popup
		/// tracks.
		/// </summary>
		private string _exchangeId;

		private CurrenciesConfig _exchangeConfig;
		private Profile _profile;

		private readonly IOperationExecutor _operationExecutor;
		private readonly IPaymentPageHolder _paymentPageHolder;

		ExchangeScreen.Source _source;
		private Currency _currency;
		/// <summary>
		/// Index 0 is the amount granted and index 1 is its gem cost, as OnBuy uses them.
		/// </summary>
		private int[] _package;
		/// <summary>
		/// Non-null only after Initialize finds too few gems, which switches OnBuy from exchanging
		/// to buying gems.
		/// </summary>
		private PaymentOption _paymentOption;

		internal CurrencyPopup(IOperationExecutor operationExecutor, IPaymentPageHolder paymentPageHolder, IUserInfoHolder userInfoHolder)
		{
			_operationExecutor = operationExecutor;
			_paymentPageHolder = paymentPageHolder;
			_userInfoHolder = userInfoHolder;
		}

		/// <summary>
		/// Reads _currency, so Create must set it before the base Create runs; Gems has no popup
		/// here and throws.
		/// </summary>
		protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
		{
			switch (_currency)
			{
			case Currency.Coins:
				return menuNodesFactory.CreateOutOfCoinsPopupNode();
			case Currency.Lives:
				return menuNodesFactory.CreateOutOfLivesPopupNode();
			case Currency.Gems:
				throw new NotSupportedException();
			}
			throw new NotSupportedException();
		}

		protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
		{
			switch (_currency)
			{
			case Currency.Coins:
				menuNodesFactory.DestroyOutOfCoinsPopupNode(node);
				break;
			case Currency.Lives:
				menuNodesFactory.DestroyOutOfLivesPopupNode(node);
				break;
			}
		}

		protected override void InitializeControls(Node node)
		{
			base.InitializeControls(node);

			_price = node.FindById("price");
			_target = node.FindById("target");
			_buy = node.FindById<ButtonNode>("buyBtn");
			_moneyGemsObject = node.FindById<Node>("moneyGems");

			_buy.Clicked += OnBuy;
		}

		protected override void DeinitializeControls(Node node)
		{
			_buy.Clicked -= OnBuy;
			base.DeinitializeControls(node);
		}

		private async void OnBuy()
		{
			SoundsCommon.PlayButtonClick();

			if (_paymentOption != null)
			{
				await _operationExecutor.StartOperation<PurchaseOperation>(_paymentOption);
			}
			else
			{
				switch (_currency)
				{
				case Currency.Coins:
					// PayGems gates the grant: if it returns false nothing is added or tracked,
					// but the popup still closes below.
					if (_profile.PayGems(_package[1]))
					{
						_profile.AddCoins(_package[0]);
						_analyticsService.TrackEvent(new ExchangeEvent(_userInfoHolder, _exchangeId, _source, "Coins", _package[0], Currency.Gems, _package[1]));
					}
					break;
				case Currency.Lives:
					if (_profile.PayGems(_package[1]))
					{
						_profile.AddLives(_package[0]);
						_analyticsService.TrackEvent(new ExchangeEvent(_userInfoHolder, _exchangeId, _source, "Lives", _package[0], Currency.Gems, _package[1]));
					}
					break;
				}
			}

			FireClose();
		}

		public void Create(MenuNodesFactory menuNodesFactory, Currency currency, Profile profile, CurrenciesConfig exchangeConfig, IAnalyticsService analyticsService, ExchangeScreen.Source source)
		{
			_profile = profile;
			_exchangeConfig = exchangeConfig;
			_currency = currency;
			_exchangeId = ClientEventsSender.GenerateEventToken();
			_analyticsService = analyticsService;
			_source = source;

			Create(menuNodesFactory, null);
		}

		/// <summary>
		/// Reads _price, _target and _buy from InitializeControls, so it must run after the node
		/// exists; ExchangeScreen calls it right after Create.
		/// </summary>
		public void Initialize(int amount, int[] package)
		{
			_package = package;

			var pricePackage = package[0];
			var skillsPackage = package[1];

			var priceText = _price.FindById<TextRendererNode>("text");
			var skillsText = _target.FindById<TextRendererNode>("text");

			var buyText = _buy.FindByType<TextRendererNode>();

			// Example: a package costing 50 gems with 30 in the profile sends the controls to
			// their money state and looks up a gem package for the 20 missing gems.
			if (_profile.Gems < skillsPackage)
			{
				_price.StateMachine.SendEvent(new ParamEvent<string>("money"));
				_target.StateMachine.SendEvent(new ParamEvent<string>("money"));
				_buy.StateMachine.SendEvent(new ParamEvent<string>("money"));
				_moneyGemsObject.StateMachine.SendEvent(new ParamEvent<string>("money"));

				var gemsCount = skillsPackage - _profile.Gems;
				// Uses the payment page when one is loaded, else the local config converted by
				// ToPaymentOption, so either way a PaymentOption drives OnBuy.
				_paymentOption = _paymentPageHolder.HasPaymentPage ? _paymentPageHolder.PaymentPage.GetGemsPackage(gemsCount) : _exchangeConfig.GetGemsPackage(gemsCount).ToPaymentOption();
				var gem = _paymentOption.ToGem();

				priceText.EditedLine.Text = amount.ToCommaSeparatedString();

				// The invariant culture keeps the decimal point, so 4.99 shows as $4.99 on every
				// locale.
				foreach (var textRendererNode in buyText)
					textRendererNode.EditedLine.Text = "$" + gem.Price.ToString(CultureInfo.InvariantCulture);

				skillsText.EditedLine.Text = gem.Count.ToCommaSeparatedString();
				return;
			}

			// With enough gems, the price shows the gem cost, the target shows the amount received
			// and every text in the buy button repeats the cost.
			priceText.EditedLine.Text = skillsPackage.ToCommaSeparatedString();
			skillsText.EditedLine.Text = pricePackage.ToCommaSeparatedString();

			foreach (var textRendererNode in buyText)
			{
				textRendererNode.EditedLine.Text = skillsPackage.ToCommaSeparatedString();
			}
		}

		/// <summary>
		/// Picks the package for amount from the config table of the current currency.
		/// </summary>
		public void Initialize(int amount)
		{
			int[] package = null;
			switch (_currency)
			{
			case Currency.Coins:
				package = _exchangeConfig.GetCoinsPackage(amount);
				break;
			case Currency.Lives:
				package = _exchangeConfig.GetLivesPackage(amount);
				break;
			}
			Initialize(amount, package);
		}
	}
}
