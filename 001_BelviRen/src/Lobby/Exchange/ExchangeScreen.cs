/*
 * Shows six exchange offers for lives, coins or gems and handles clicks on them. SetState must
 * choose the state before Create, because node creation and the button lookup are both keyed by
 * it. SwithToState then fills counts and prices from CurrenciesConfig, or for gems from the
 * payment page when one is loaded. Clicking a lives or coins offer opens a CurrencyPopup to
 * confirm the gem trade. Clicking a gem offer starts a PurchaseOperation directly.
 */
using System.Globalization;
using System.Linq;
using Pulse;
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Lobby.Shop;
using BelviRen.Menu;
using BelviRen.Social.Analytics;
using BelviRen.Social.Network.Api.Payment.Dto;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;
using BelviRen.Utils;
namespace BelviRen.Lobby.Exchange
{
	internal class ExchangeScreen : Screen
	{
		public enum Source
		{
			TopBar,
			SpinToWin,
			PopUp,
			GasStation
		}

		public enum State
		{
			Lives,
			Gems,
			Coins,
			SpinToWin
		}

		/// <summary>
		/// The loops below assume exactly six buttons and at least six entries in each rate table.
		/// </summary>
		private const int ButtonsCount = 6;

		private Node _shop;
		private readonly Pulse.Scene.ButtonNode[] _buttons = new Pulse.Scene.ButtonNode[6];
		private readonly TextRendererNode[] _prices = new TextRendererNode[6];

		private IUserInfoHolder _userInfoHolder;
		private IAnalyticsService _analyticsService;
		private CurrenciesConfig _config;

		private State _state;
		private Profile _profile;
		private Node _text;

		private readonly IPaymentPageHolder _paymentPageHolder;
		private readonly IOperationExecutor _operationExecutor;

		/// <summary>
		/// Node id prefixes indexed by State ordinal: Lives 0 gives lives, Gems 1 gives gems, Coins
		/// 2 gives coins.
		/// </summary>
		static readonly string[] States = new[] { "lives", "gems", "coins" };

		public ExchangeScreen(IPaymentPageHolder paymentPageHolder, IOperationExecutor operationExecutor, IUserInfoHolder userInfoHolder)
		{
			_paymentPageHolder = paymentPageHolder;
			_operationExecutor = operationExecutor;
			_userInfoHolder = userInfoHolder;
		}

		/// <summary>
		/// Each row is a count then a gem price. Every button is sent to up and any badge_2 to
		/// empty, since these rows carry no sale or best-buy data.
		/// </summary>
		private void SetRates(int[][] rates)
		{
			string state = States[(int)_state];
			string str = state + "_{0}";

			for (int i = 0; i < ButtonsCount; i++)
			{
				int count = rates[i][0];
				int rate = rates[i][1];
				var textRendererNode = _shop.FindById<TextRendererNode>(string.Format(str, i));
				textRendererNode.EditedLine.Text = count.ToCommaSeparatedString();
				_prices[i].EditedLine.Text = rate.ToCommaSeparatedString();

				_buttons[i].StateMachine.SendEvent(new ParamEvent<string>("up"));
				var badge = _buttons[i].FindById("badge_2");
				if (badge != null)
					badge.StateMachine.SendEvent(new ParamEvent<string>("empty"));
			}
		}

		private void SetRates(CurrenciesConfig.Gem[] rates)
		{
			string state = States[(int)_state];
			string str = state + "_{0}";

			for (int i = 0; i < ButtonsCount; i++)
			{
				var gem = rates[i];
				// The real-money price is formatted with the invariant culture, so 1.99 stays 1.99
				// on a comma-decimal locale.
				_prices[i].EditedLine.Text = gem.Price.ToString(CultureInfo.InvariantCulture);

				var textRendererNode = _shop.FindById<TextRendererNode>(string.Format(str, i));
				textRendererNode.EditedLine.Text = gem.Count.ToCommaSeparatedString();

				// This method only ever turns badges and the up2 highlight on; it never resets
				// them.
				if (gem.Sale > 0)
				{
					var badge = _buttons[i].FindById("badge_2");
					if (badge != null)
					{
						badge.StateMachine.SendEvent(new ParamEvent<string>("show"));
						var percentText = badge.FindById<TextRendererNode>("percent");
						percentText.EditedLine.Text = gem.Sale.ToString();
					}
				}

				if (gem.BestBuy)
				{
					_buttons[i].StateMachine.SendEvent(new ParamEvent<string>("up2"));
				}
			}
		}

		public void SetState(State state)
		{
			_state = state;
		}

		/// <summary>
		/// SetRates builds node ids from _state, not from this argument, so the two should match;
		/// SpinToWin has no case and changes nothing.
		/// </summary>
		public void SwithToState(State state)
		{
			switch (state)
			{
			case State.Lives:
				SetRates(_config.Lives);
				break;
			case State.Coins:
				SetRates(_config.Coins);
				break;
			case State.Gems:
				// With a payment page, every option goes through ToGem, so both sources share
				// SetRates(Gem[]).
				var gems = _paymentPageHolder.HasPaymentPage ? _paymentPageHolder.PaymentPage.PaymentOptions.Select(po => po.ToGem()).ToArray() : _config.Gems;
				SetRates(gems);
				break;
			}
		}

		protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
		{
			return menuNodesFactory.CreateExchangeNode(_state.ToString());
		}

		protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
		{
			menuNodesFactory.DestroyExchangeNode(node);
		}

		/// <summary>
		/// Publicly exposes the base SendEvent so touch events can be forwarded to this screen.
		/// </summary>
		public new void SendEvent(AbstractTouchEvent e)
		{
			base.SendEvent(e);
		}

		protected override void InitializeControls(Node node)
		{
			_shop = node.FindById("shop");
			string nodeId = States[(int)_state];

			for (int i = 0; i < ButtonsCount; i++)
			{
				// Copied per iteration so each click handler captures its own index instead of the
				// shared loop variable.
				var buttonIndex = i;
				_buttons[i] = _shop.FindById<ButtonNode>(string.Format(nodeId + "ByBtn_{0}", i));

				_buttons[i].Clicked += () => DoExchange(buttonIndex);

				_prices[i] = _buttons[i].FindById<TextRendererNode>(string.Format("price_{0}", i));
			}

			base.InitializeControls(node);
		}

		private async void DoExchange(int buttonIndex)
		{
			SoundsCommon.PlayButtonClick();

			switch (_state)
			{
			case State.Lives:
				var livesPrice = _config.Lives[buttonIndex][1];
				// With enough gems, a CurrencyPopup confirms the trade and receives the offer's
				// amount and its whole row; otherwise PayGems is tried directly, and lives are
				// added only when it returns true.
				if (_profile.Gems >= livesPrice)
				{
					var popup = new CurrencyPopup(_operationExecutor, _paymentPageHolder, _userInfoHolder);
					// Offers opened from this screen are tagged with Source.TopBar.
					popup.Create(_menuNodesFactory, Currency.Lives, _profile, _config, _analyticsService, Source.TopBar);
					popup.Initialize(_config.Lives[buttonIndex][0], _config.Lives[buttonIndex]);
					ShowPopup(popup);
					break;
				}

				if (_profile.PayGems(_config.Lives[buttonIndex][1]))
				{
					_profile.AddLives(_config.Lives[buttonIndex][0]);
				}

				break;

			case State.Coins:
				var coinsPrice = _config.Coins[buttonIndex][1];
				if (_profile.Gems >= coinsPrice)
				{
					var popup2 = new CurrencyPopup(_operationExecutor, _paymentPageHolder, _userInfoHolder);
					popup2.Create(_menuNodesFactory, Currency.Coins, _profile, _config, _analyticsService, Source.TopBar);
					popup2.Initialize(_config.Coins[buttonIndex][0], _config.Coins[buttonIndex]);
					ShowPopup(popup2);
					break;
				}

				if (_profile.PayGems(_config.Coins[buttonIndex][1]))
				{
					_profile.AddCoins(_config.Coins[buttonIndex][0]);
				}
				break;

			case State.Gems:
				// buttonIndex picks from the payment page options in the same order SwithToState
				// displayed them, or else from the config's gem table.
				PaymentOption option = _paymentPageHolder.HasPaymentPage ? _paymentPageHolder.PaymentPage.PaymentOptions[buttonIndex] : _config.Gems[buttonIndex].ToPaymentOption();
				await _operationExecutor.StartOperation<PurchaseOperation>(option);
				break;
			}
		}

		public void Create(MenuNodesFactory menuNodesFactory, Profile profile, CurrenciesConfig config, TopPanel topPanel, IAnalyticsService analyticsService)
		{
			// Unlike the popups, this Create passes the TopPanel to the base.
			_profile = profile;
			_config = config;
			_analyticsService = analyticsService;
			Create(menuNodesFactory, topPanel);
		}
	}
}
