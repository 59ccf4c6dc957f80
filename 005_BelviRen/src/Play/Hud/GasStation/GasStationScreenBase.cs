/*
 * Holds the shared state and close flow for the gas station panels. Create stores the config,
 * profile, analytics service and restore count, makes a token tying this visit's analytics events
 * together, and marks the top panel as opened from the gas station. Subclasses fill
 * PurchasedBoosters and BoosterPrice, then call OnCloseClicked here. Closing logs paid purchases,
 * raises the restore counter if anything was bought, notifies listeners and hands the top panel
 * back to the race. Three music checkboxes switch the game music while the panel is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pulse;
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Common.Social.Analytics.Events;
using BelviRen.Lobby;
using BelviRen.Lobby.Exchange;
using BelviRen.Menu;
using BelviRen.Play.Boosters;
using BelviRen.Social.Analytics;
using BelviRen.Social.Analytics.Events;
using BelviRen.Social.Services;
using BelviRen.Common.Lobby.Shop.Enums;

namespace BelviRen.Play.Hud.GasStation
{
	public abstract class GasStationScreenBase : HudSubPanel
	{
		public enum BoostersCurrency
		{
			Free,
			Gems,
			Coins,
			None,
		}

		protected CurrenciesConfig CurrenciesConfig;
		protected IUserInfoHolder UserInfoHolder;
		protected IAnalyticsService AnalyticsService;
		protected string ExchangeId;
		protected int RestoresCount;
		protected CurrenciesConfig.GasStationBoosterPrice BoosterPrice;
		/// <summary>
		/// Booster mapped to the currency it was obtained with; one entry per booster per visit.
		/// </summary>
		protected Dictionary<Booster.Type, BoostersCurrency> PurchasedBoosters = new Dictionary<Booster.Type, BoostersCurrency>();
		/// <summary>
		/// This order sets the index into the tier's Gems and Coins arrays and matches the
		/// subclasses' button and state arrays.
		/// </summary>
		protected readonly Booster.Type[] Boosters =
		{
			Booster.Type.ExtraKillScore,
			Booster.Type.FirePower,
			Booster.Type.MegaMagnet,
			Booster.Type.SuperNitro,
		};

		private Node _stateBox;
		private ButtonNode _chboxHipHop;
		private ButtonNode _chboxDance;
		private ButtonNode _chboxWildRadio;

		/// <summary>
		/// Both events start with an empty handler, so raising them with no subscribers does not
		/// hit a null delegate.
		/// </summary>
		public event Action<int> GasStationPopupBtnPressed = (a) => { };

		public event Action<List<Booster.Type>> BoostersPurchased = (a) => { };

		public void Create(MenuNodesFactory menuNodesFactory, TopPanel topPanel, CurrenciesConfig currenciesConfig, IUserInfoHolder userInfoHolder, int restoreCount, IAnalyticsService analyticsService)
		{
			// The subclasses' InitializeControls read these fields, so they are assigned before
			// the screen is built.
			CurrenciesConfig = currenciesConfig;
			RestoresCount = restoreCount;
			UserInfoHolder = userInfoHolder;
			AnalyticsService = analyticsService;
			ExchangeId = EventTokenGenerator.GenerateEventToken();
			Create(menuNodesFactory, topPanel);
			topPanel.SetInitiator(GenericEvent.EventInitiator.GasStation);
		}

		protected override void InitializeControls(Node node)
		{
			_chboxHipHop = _node.FindById<ButtonNode>("checkboxHipHop");
			_chboxDance = _node.FindById<ButtonNode>("checkboxDanceMix");
			_chboxWildRadio = _node.FindById<ButtonNode>("checkboxWildRadio");
			_stateBox = _node.FindById<Node>("stateBox");
			_chboxHipHop.Clicked += ChboxHipHopOnClicked;
			_chboxDance.Clicked += ChboxDanceOnClicked;
			_chboxWildRadio.Clicked += ChboxWildRadioOnClicked;
			_stateBox.StateMachine.SendEvent(GameSounds.GameMusic);
			base.InitializeControls(node);
		}

		private void ChboxWildRadioOnClicked()
		{
			// Each checkbox moves the state box to its station and restarts the music with the
			// same id.
			_stateBox.StateMachine.SendEvent(new ParamEvent<string>("wildRadio"));
			GameSounds.StopMusic();
			GameSounds.PlayMusic("wildRadio");
		}

		private void ChboxDanceOnClicked()
		{
			_stateBox.StateMachine.SendEvent(new ParamEvent<string>("dance_mix"));
			GameSounds.StopMusic();
			GameSounds.PlayMusic("dance_mix");
		}

		private void ChboxHipHopOnClicked()
		{
			_stateBox.StateMachine.SendEvent(new ParamEvent<string>("hipHop"));
			GameSounds.StopMusic();
			GameSounds.PlayMusic("hipHop");
		}

		protected override void OnCloseClicked()
		{
			// Tracking runs before RestoresCount changes, using the BoosterPrice the subclass has
			// just set.
			TrackBoosterPurchasedEvents();
			if (PurchasedBoosters.Count > 0)
			{
				// Example: opened with restore count 1 and one booster bought, listeners receive
				// 2; with nothing bought they receive 1 again.
				RestoresCount++;
			}

			BoostersPurchased(PurchasedBoosters.Keys.ToList());
			GasStationPopupBtnPressed(RestoresCount);
			_topPanel.SetInitiator(GenericEvent.EventInitiator.Race);
			base.OnCloseClicked();
		}

		private void TrackBoosterPurchasedEvents()
		{
			// Free items are skipped; each paid booster produces one conversion event with
			// quantity 1.
			foreach (var purchasedBooster in PurchasedBoosters.Where(b => b.Value != BoostersCurrency.Free))
			{
				var booster = purchasedBooster.Key;
				var currency = purchasedBooster.Value;
				AnalyticsService.TrackEvent(
					new ConversionEvent(
						UserInfoHolder,
						ExchangeId,
						ExchangeScreen.Source.GasStation,
						booster.ToString(),
						1,
						GetAnalyticsCurrency(currency),
						GetPrice(currency, booster),
						UserInfoHolder.RaceId));
			}
		}

		private Currency GetAnalyticsCurrency(BoostersCurrency currency)
		{
			switch (currency)
			{
				case BoostersCurrency.Coins:
					return Currency.Coins;
				case BoostersCurrency.Gems:
					return Currency.Gems;
				default:
					return Currency.None;
			}
		}

		/// <summary>
		/// Free and None give 0; paid prices are looked up by the booster's position in Boosters.
		/// </summary>
		private int GetPrice(BoostersCurrency currency, Booster.Type type)
		{
			switch (currency)
			{
				case BoostersCurrency.Gems:
					return BoosterPrice.Gems[Array.IndexOf(Boosters, type)];
				case BoostersCurrency.Coins:
					return BoosterPrice.Coins[Array.IndexOf(Boosters, type)];
				default:
					return 0;
			}
		}

		public void SwitchToState(string state)
		{
			_node.StateMachine.SendEvent(new ParamEvent<string>(state));
		}
	}
}
