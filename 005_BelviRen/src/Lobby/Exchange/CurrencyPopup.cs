/*
 * Shows an out-of-coins or out-of-lives popup that turns gems into that currency or, when the
 * player lacks the gems, offers a real-money gem purchase instead. A caller runs Create to store
 * the profile, config, analytics service and source and build the node, then Initialize to choose
 * a package and fill the texts. OnBuy then either starts a PurchaseOperation or spends gems
 * directly. A one-shot callback set through DoOnFinish runs after a buy or a close click, and
 * conversion analytics events mark start, finish, failure and cancellation.
 */
using System;
using System.Globalization;
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Common.Lobby.Shop.Enums;
using BelviRen.Common.Social.Analytics;
using BelviRen.Common.Social.Analytics.Events;
using BelviRen.Menu;
using BelviRen.Payments;
using BelviRen.Social.Analytics;
using BelviRen.Social.Analytics.Events;
using BelviRen.Social.Network.Api.Payment.Dto;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;
using BelviRen.Utils;

namespace BelviRen.Lobby.Exchange
{
	public class CurrencyPopup : Screen
	{
		private Node _price;
		private Node _moneyGemsObject;
		private Node _target;
		private ButtonNode _buy;
		private readonly IUserInfoHolder _userInfoHolder;
		private readonly IGenericEventsFactory _eventsFactory;
		private IAnalyticsService _analyticsService;
		private string _exchangeId;
		private CurrenciesConfig _exchangeConfig;
		private Profile _profile;
		private readonly IOperationExecutor _operationExecutor;
		private readonly IPaymentPageHolder _paymentPageHolder;
		private ExchangeScreen.Source _source;

		private Currency _currency;
		/// <summary>
		/// Index 0 is the amount of coins or lives granted and index 1 is the gem cost, as OnBuy's
		/// PayGems and Add calls show.
		/// </summary>
		private int[] _package;
		/// <summary>
		/// Non-null only when Initialize found the player short of gems; it decides which branch
		/// OnBuy takes.
		/// </summary>
		private PaymentOption _paymentOption;

		public CurrencyPopup(
			IOperationExecutor operationExecutor,
			IPaymentPageHolder paymentPageHolder,
			IUserInfoHolder userInfoHolder,
			IGenericEventsFactory eventsFactory)
		{
			_operationExecutor = operationExecutor;
			_paymentPageHolder = paymentPageHolder;
			_userInfoHolder = userInfoHolder;
			_eventsFactory = eventsFactory;
		}

		#region implemented abstract members of Screen

		/// <summary>
		/// Depends on _currency, which Create assigns before the base Create call; any other
		/// currency throws.
		/// </summary>
		protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
		{
			switch (_currency)
			{
				case Currency.Coins:
					return menuNodesFactory.CreateOutOfCoinsPopupNode();
				case Currency.Lives:
					return menuNodesFactory.CreateOutOfLivesPopupNode();
				default:
					throw new NotSupportedException();
			}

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
			// Paired with the unsubscribe in DeinitializeControls so a rebuilt node does not fire
			// OnBuy twice.
			_buy.Clicked += OnBuy;
		}

		protected override void DeinitializeControls(Node node)
		{
			_buy.Clicked -= OnBuy;
			base.DeinitializeControls(node);
		}

		private Action _finish;

		/// <summary>
		/// Only the first registered action is kept until it has run; the wrapper clears _finish
		/// before invoking, so the action runs at most once.
		/// </summary>
		public void DoOnFinish(Action action)
		{
			if (_finish != null)
				return;

			_finish = () =>
			{
				_finish = null;
				action.Invoke();
			};
		}

		//Only once!
		private void OnFinish()
		{
			if (_finish != null)
				_finish();
		}

		private async void OnBuy()
		{
			SoundsCommon.PlayButtonClick();
			// Using real money?
			if (_paymentOption != null)
			{
				// Close popup without double callback
				base.FireClose();
				var purchaseTrackingData = new PurchaseTrackingData();
				purchaseTrackingData.Source = PaymentSource.PaymentPage;
				purchaseTrackingData.Initiator = GenericEvent.EventInitiator.Popup;
				await _operationExecutor.StartOperation<PurchaseOperation>(_paymentOption, purchaseTrackingData);
				
				OnFinish();
			}
			else // Use gems
			{
				try
				{
					switch (_currency)
					{
						case Currency.Coins:
							// If PayGems fails, nothing is added, but Finished is still tracked
							// below.
							if (_profile.PayGems(_package[1]))
							{
								_profile.AddCoins(_package[0]);

								_analyticsService.TrackEvent(new ConversionEvent(_userInfoHolder, _exchangeId, _source, "Coins", _package[0], Currency.Gems, _package[1], _userInfoHolder.RaceId));
							}
							break;
						case Currency.Lives:
							if (_profile.PayGems(_package[1]))
							{
								// The race id is sent only when _topPanel is set; otherwise an
								// empty string goes into the event.
								var raceId = _topPanel != null ? _userInfoHolder.RaceId : string.Empty;
								_profile.AddLives(_package[0], true);

								_analyticsService.TrackEvent(new ConversionEvent(_userInfoHolder, _exchangeId, _source, "Lives", _package[0], Currency.Gems, _package[1], raceId));
							}
							break;
					}

					_analyticsService.TrackEvent(CreateConversionEvent(GenericEvent.EventValue.Finished));
				}
				catch (Exception)
				{
					// Failed is tracked before rethrowing, so the finish callback and close do not
					// run on an exception.
					_analyticsService.TrackEvent(CreateConversionEvent(GenericEvent.EventValue.Failed));
					throw;
				}
				OnFinish();
				// Again bypasses the override so a completed conversion is not reported as
				// Cancelled.
				base.FireClose();
			}
		}

		protected override void OnCloseClicked()
		{
			OnFinish();
			base.OnCloseClicked();
		}

		protected override void FireClose()
		{
			// Reached through any close that goes through this override, so closing without buying
			// is tracked as Cancelled.
			_analyticsService.TrackEvent(CreateConversionEvent(GenericEvent.EventValue.Cancelled));
			base.FireClose();
		}
		#endregion

		public void Create(MenuNodesFactory menuNodesFactory, Currency currency, Profile profile, CurrenciesConfig exchangeConfig, IAnalyticsService analyticsService, ExchangeScreen.Source source)
		{
			_profile = profile;
			_exchangeConfig = exchangeConfig;
			_currency = currency;
			_exchangeId = EventTokenGenerator.GenerateEventToken();
			_analyticsService = analyticsService;
			_source = source;
			Create(menuNodesFactory, null);
		}

		/// <summary>
		/// Reads _package, so it depends on Initialize having run first.
		/// </summary>
		private GenericEvent CreateConversionEvent(GenericEvent.EventValue value)
		{
			var action = _eventsFactory.CreatePredefined(_currency.GetConversionEventName())
				.AddEventValue(value)
				.AddEventInitiator(GetFromSource(_source))
				.AddSubfeature(_package[0].ToString())
				.AddAdditionalParams($"Cost: {_package[1]}; Product: {_currency}");
			return action;
		}

		private GenericEvent.EventInitiator GetFromSource(ExchangeScreen.Source source)
		{
			return source == ExchangeScreen.Source.PopUp ? GenericEvent.EventInitiator.Popup : GenericEvent.EventInitiator.ConversionPage;
		}

		public void Initialize(int amount, int[] package)
		{
			_package = package;
			var price = package[0];
			var target = package[1];

			var priceNode = _price.FindById<TextRendererNode>("text");
			var targetNode = _target.FindById<TextRendererNode>("text");
			var buyNodes = _buy.FindByType<TextRendererNode>();

			// Example: package {500, 20} with 5 gems gives missingGems 15, and a real-money option
			// for 15 gems is chosen instead of the direct exchange.
			if (_profile.Gems < target)
			{
				_price.StateMachine.SendEvent(new ParamEvent<string>("money"));
				_target.StateMachine.SendEvent(new ParamEvent<string>("money"));
				_buy.StateMachine.SendEvent(new ParamEvent<string>("money"));
				_moneyGemsObject.StateMachine.SendEvent(new ParamEvent<string>("money"));

				var missingGems = target - _profile.Gems;
				// A gems payment page, when present, takes priority over the config's own gem
				// packages.
				_paymentOption = _paymentPageHolder.HasGemsPaymentPage ?
					_paymentPageHolder.GemsPaymentPage.GetGemsPackage(missingGems) :
					_exchangeConfig.GetGemsPackage(missingGems).ToPaymentOption(OptionType.Gems);

				var realMoneyCurrencyPack = _paymentOption.ToProductPackage();
				priceNode.EditedLine.Text = amount.ToCommaSeparatedString();
				foreach (var buyNode in buyNodes)
					buyNode.EditedLine.Text = "$" + realMoneyCurrencyPack.Price.ToString(CultureInfo.InvariantCulture);
				targetNode.EditedLine.Text = realMoneyCurrencyPack.Count.ToCommaSeparatedString();
			}
			else
			{
				// The gem cost (package[1]) goes into the price node and the granted amount
				// (package[0]) into the target node.
				priceNode.EditedLine.Text = target.ToCommaSeparatedString();
				targetNode.EditedLine.Text = price.ToCommaSeparatedString();

				foreach (var buyNode in buyNodes)
					buyNode.EditedLine.Text = target.ToCommaSeparatedString();
			}

			if (_currency == Currency.Coins || _currency == Currency.Lives)
			{
				_analyticsService.TrackEvent(CreateConversionEvent(GenericEvent.EventValue.Started));
			}
		}

		/// <summary>
		/// Only Coins and Lives get a package from the config; for them it is looked up by the
		/// requested amount.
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
