/*
 * Shows the end-of-race summary. It counts up the race results, animates the experience bar and
 * may raise the profile's level, shop offers and social prompts along the way. Create(...) must
 * run first, since it stores the profile and configs and builds the node, where InitializeControls
 * wires the buttons. Update(RaceStats) then stores the stats and starts the counters. Each frame,
 * Update(GameTime) advances the counters; once all of them finish, OnAnimationsDone and
 * ProcessLevelUp start a bar fill that ends either in a LevelUpPopup or with the controls
 * re-enabled. Leaving raises Quit with the onboarding code and a flag saying whether the shop
 * should open.
 */
using System;
using Pulse;
using Pulse.Actions;
using Pulse.Events;
using Pulse.Fsm;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Common.Contests;
using BelviRen.Common.Lobby.Shop.Enums;
using BelviRen.Lobby;
using BelviRen.Lobby.Exchange;
using BelviRen.Lobby.Shop;
using BelviRen.Menu;
using BelviRen.Network.Utils;
using BelviRen.Play.Hud.Popups;
using BelviRen.Social;
using BelviRen.Social.Analytics;
using BelviRen.Social.Analytics.Events;
using BelviRen.Social.Network.Api.Common.Dto;
using BelviRen.Social.Services;
using BelviRen.Utils;

namespace BelviRen.Play.Hud
{
	/// <summary>
	/// While a level-up or upgrade-car popup is open, that popup receives updates, drawing and
	/// touches ahead of the panel's own counters and controls.
	/// </summary>
	class RaceSummaryPanel : HudSubPanel
	{
		readonly TextAnimator _distanceAnimator = new TextAnimator();
		readonly TextAnimator _killScoreAnimator = new TextAnimator();
		readonly TextAnimator _bonusAnimator = new TextAnimator();
		readonly TextAnimator _coinsAnimator = new TextAnimator();
		readonly TextAnimator _kingCoinsAnimator = new TextAnimator();
		readonly TextAnimator _totalScoreAnimator = new TextAnimator();
		readonly ISocialConnector _socialConnector;
		readonly IUserInfoHolder _userInfoHolder;
		readonly IAuthorizationHolder _authorizationHolder;
		readonly IRateUsHandler _rateUsHandler;
		ButtonNode _ok;
		ScreenAlignmentNode _buttonAnimation;
		ButtonNode _connectBtn;
		TextRendererNode _distance;
		TextRendererNode _killScore;
		TextRendererNode _bonus;
		TextRendererNode _coins;
		TextRendererNode _kingCoins;
		Node _contestStates;
		TextRendererNode _totalScore;
		RaceStats _raceStats;
		TextRendererNode _level;
		ProgressBarNode _levelProgress;
		
		Profile _profile;
		/// <summary>
		/// Made once per panel in the constructor and sent as the id of each shop analytics event
		/// this panel tracks.
		/// </summary>
		readonly string _shopId;
		long _lastScore;
		/// <summary>
		/// Fraction from 0 to 1 of the experience bar fill. It advances by elapsed seconds, so a
		/// fill lasts about one second.
		/// </summary>
		float _levelProgressAnimation;
		float _levelUpDelay;
		LevelsConfig _levelsConfig;
		/// <summary>
		/// Latches so that OnAnimationsDone runs only once, even though the finished check passes
		/// on every later frame.
		/// </summary>
		bool _animationsDone;
		Node _highScore;
		AbstractAction _highscoreAnimation;
		LevelsConfig.Level _levelConfig;
		readonly IAnalyticsService _analyticsService;
		/// <summary>
		/// Set by ProcessLevelUp and cleared when the bar fill completes; while true, Update
		/// interpolates the bar between the two values below.
		/// </summary>
		bool _animateExperience;
		int _animateExperienceFrom;
		int _animateExperienceTo;
		LevelUpPopup _levelUpPopup;
		UpgradeCarPopup _upgradeCarPopup;
		private CurrenciesConfig _currenciesConfig;
		private ButtonNode _doubleCoins;
		private ShopConfig _shopConfig;

		/// <summary>
		/// Passed out through Quit and UpdateProfile. It is set from the level's Tutorial value on
		/// level-up, or to 6 when a shop vehicle unlocks at the new level.
		/// </summary>
		private int _onboarding;
		private ToastsSystem _toastsSystem;
		private Node _doubleCoinsNode;
		private IStageController _stageController;
		private GameConfig _gameConfig;
		private readonly IContestsInfoHolder _contestsInfoHolder;
		private readonly IUIExceptionHandlerFacade _uiExceptionHandlerFacade;
		/// <summary>
		/// Starting with an empty delegate means invoking the event never hits a null delegate,
		/// even when nothing is subscribed.
		/// </summary>
		event Action RaceStatsUpdated = () => { };
		public event Action<int, bool> Quit = (a, b) => { };
		public event Action<int> UpdateProfile = a => { };
		/// <summary>
		/// When false, SendEvent drops touches meant for the panel itself; popups still get theirs.
		/// </summary>
		bool _controlsEnabled = true;

		internal RaceSummaryPanel(ISocialConnector socialConnector, IUserInfoHolder userInfoHolder, IAuthorizationHolder authorizationHolder, IRateUsHandler rateUsHandler, IAnalyticsService analyticsService, IContestsInfoHolder contestsInfoHolder, IUIExceptionHandlerFacade uiExceptionHandlerFacade)
		{
			_socialConnector = socialConnector;
			_userInfoHolder = userInfoHolder;
			_authorizationHolder = authorizationHolder;
			_rateUsHandler = rateUsHandler;
			_analyticsService = analyticsService;
			_shopId = EventTokenGenerator.GenerateEventToken();
			_contestsInfoHolder = contestsInfoHolder;
			_uiExceptionHandlerFacade = uiExceptionHandlerFacade;
		}
				
		protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
		{
			return menuNodesFactory.CreateRaceSummaryNode();
		}
		protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
		{
			menuNodesFactory.DestroyRaceSummaryNode(node);
		}

		protected override void InitializeControls(Node node)
		{
			_ok = node.FindById<ButtonNode>("okBtn");
			_ok.Clicked += OnOk;
			_buttonAnimation = node.FindById<ScreenAlignmentNode>("animBtns");
			_authorizationHolder.AuthorizationChanged += OnAuthorizationChanged;
			_connectBtn = node.FindById<ButtonNode>("connectBtn");
			// The connect button is optional in the node tree, so every use of it is null-checked;
			// the other controls are looked up without checks.
			if (_connectBtn != null)
			{
				_connectBtn.Clicked += OnConnectClicked;
			}
			UpdateConnectBtnState();
			
			_distance = node.FindById<TextRendererNode>("distance");
			_killScore = node.FindById<TextRendererNode>("killScore");
			_bonus = node.FindById<TextRendererNode>("bonus");
			_coins = node.FindById<TextRendererNode>("coinsCollected");
			_kingCoins = node.FindById<TextRendererNode>("kingCoinsCollected");
			_contestStates = node.FindById("contest_states");
			RaceStatsUpdated += OnRaceStatsUpdated;
			
			_highScore = node.FindById("highScore");
			// Puts the high-score block in its default state; OnAnimationsDone switches it to
			// "highScore" only for a new record.
			_highScore.StateMachine.SendEvent(new ParamEvent<string>("default"));
			_totalScore = _highScore.FindById<TextRendererNode>("score");

			_level = node.FindById<TextRendererNode>("level");
			
			_levelProgress = node.FindById<ProgressBarNode>("levelProgress");

			_doubleCoinsNode = node.FindById("BtnDoble_coin");			
			_doubleCoins = _doubleCoinsNode.FindById<ButtonNode>("withBtn");
			_doubleCoins.Clicked += OnBuyDoubleCoins;

			// Race music and sounds are stopped before lobby music starts, so the two don't
			// overlap.
			GameSounds.StopMusic();
			GameSounds.StopSounds();
			SoundsCommon.PlayLobbyMusic();
		}

		void OnRaceStatsUpdated()
		{
			// The handler removes itself, so each subscription made in InitializeControls reacts
			// to only one stats update.
			RaceStatsUpdated -= OnRaceStatsUpdated;
			
			if (_raceStats.KingCollectedCoins > 0)
				_contestStates.StateMachine.SendEvent(new ParamEvent<string>("contest"));
		}

		void OnBuyDoubleCoins()
		{
			SoundsCommon.PlayButtonClick();
			var popup = new DoubleCoinsPopup();
			popup.Create(_menuNodesFactory, _profile, _shopConfig);
			popup.Buy += OnDoubleCoins;
			ShowPopup(popup);
		}

		void OnDoubleCoins()
		{
			// The coin count is read before doubling. With 40 collected, CollectedCoins becomes
			// 80, the profile gains 40 and the counter runs from 40 to 80.
			var coins = _raceStats.CollectedCoins;
			_raceStats.CollectedCoins *= 2;
			_profile.AddCoins(coins);
			
			_analyticsService.TrackEvent(new ShopEvent(_userInfoHolder, _shopId, ShopCategory.Race,"Coins", 1, Currency.Gems));

			_coinsAnimator.Animate(_coins, coins, _raceStats.CollectedCoins);
			// Switches the offer node to its state without the button once the purchase went
			// through.
			_doubleCoinsNode.StateMachine.SendEvent(new ParamEvent<string>("withautBtnanim"));
		}

		bool IsSocialMode
		{
			get { return _userInfoHolder.IsSocialMode; }
		}

		void UpdateConnectBtnState()
		{
			if (_connectBtn != null)
			{
				// The button's state depends on social mode: "up1" in social mode and "up"
				// otherwise.
				_connectBtn.StateMachine.SendEvent(new ParamEvent<string>(IsSocialMode ? "up1" : "up"));
			}
		}

		void OnAuthorizationChanged()
		{
			UpdateConnectBtnState();
		}

		void StartAnimation()
		{
			// With a coin level above 1 the double-coins offer is hidden and the coins credited
			// below are doubled. The coin counter, however, shows CollectedCoins times CoinsLevel.
			if(_profile.CoinsLevel > 1)
			{
				_doubleCoinsNode.StateMachine.SendEvent(new ParamEvent<string>("wthoutBtnDef"));
				_raceStats.CoinsToAdd *= 2;
			}

			_distanceAnimator.Animate(_distance, 0, _raceStats.Distance);
			_killScoreAnimator.Animate(_killScore, 0, _raceStats.KillScore);
			_bonusAnimator.Animate(_bonus, 0, _raceStats.Bonus);
			_coinsAnimator.Animate(_coins, 0, _raceStats.CollectedCoins * _profile.CoinsLevel);
			if (_raceStats.KingCollectedCoins > 0)
			{
				_kingCoinsAnimator.Animate(_kingCoins, 0, _raceStats.KingCollectedCoins);
			}
			
			var score = _raceStats.TotalScore;
			_totalScoreAnimator.Animate(_totalScore, 0, score);

			_level.EditedLine.Text = _profile.Level.ToCommaSeparatedString();
			// Levels are 1-based and the config array is 0-based. A level past the table uses the
			// last entry: with 10 entries, level 12 gives index 11, which falls back to Levels[9].
			var levelIdx = _profile.Level - 1;
			_levelConfig = levelIdx < _levelsConfig.Levels.Length ? _levelsConfig.Levels[levelIdx] : _levelsConfig.Levels[_levelsConfig.Levels.Length - 1];
			
			_levelProgress.Numeric.SetValues(0, _profile.Experience, _levelConfig.Points);

			// Controls stay disabled and the back key stays blocked until the experience animation
			// in Update finishes.
			EnableControls(false);
			// Coins are credited at once, before the counters finish, so leaving early does not
			// lose them.
			_profile.AddCoins(_raceStats.CoinsToAdd);
		}

		void OnOk()
		{
			SoundsCommon.PlayButtonClick();
			QuitImpl(false);
		}

		public void CloseSummary()
		{
			OnOk();
		}

		/// <summary>
		/// Every exit path goes through here: it stops the progress sound, marks the contest race
		/// as ended and raises Quit.
		/// </summary>
		void QuitImpl(bool needOpenShop)
		{
			SoundsCommon.StopProgress();
			_contestsInfoHolder.RaceStarted = false;
			Quit(_onboarding, needOpenShop);
		}

		async void OnConnectClicked()
		{
			SoundsCommon.PlayButtonClick();            
            // In social mode the button shares the total score; otherwise it connects. Both calls
            // are wrapped so that failures show the connection-lost popup, and the button state is
            // refreshed after the await.
            if (IsSocialMode)
            {                
                await FuncEx.Do(FuncEx.Wrap(FuncEx.Make(() => _socialConnector.ShareScore(_raceStats.TotalScore)), _uiExceptionHandlerFacade.ConnectionLostPopup));
            }
            else
            {          
                await FuncEx.Do(FuncEx.Wrap(FuncEx.Make(() => _socialConnector.Connect()), _uiExceptionHandlerFacade.ConnectionLostPopup));
            }
			UpdateConnectBtnState();
		}

	    /// <summary>
	    /// Undoes the subscriptions made in InitializeControls; the RaceStatsUpdated handler
	    /// removes itself instead.
	    /// </summary>
	    protected override void DeinitializeControls(Node node)
	    {
	        _ok.Clicked -= OnOk;
	        if (_connectBtn != null)
	        {
	            _connectBtn.Clicked -= OnConnectClicked;
	        }
	        _authorizationHolder.AuthorizationChanged -= OnAuthorizationChanged;
			_doubleCoins.Clicked -= OnBuyDoubleCoins;
	    }

	    /// <summary>
	    /// The dependencies are stored before the base Create builds the node, because
	    /// InitializeControls and StartAnimation read them.
	    /// </summary>
	    public void Create(MenuNodesFactory menuNodesFactory, TopPanel topPanel, LevelsConfig levelsConfig, CurrenciesConfig currenciesConfig, Profile profile, ShopConfig shopConfig, ToastsSystem toastsSystem, IStageController stageController, GameConfig gameConfig)
	    {
	        _menuNodesFactory = menuNodesFactory;
	        _topPanel = topPanel;
	        _levelsConfig = levelsConfig;
			_currenciesConfig = currenciesConfig;
	        _profile = profile;
			_shopConfig = shopConfig;
	        _gameConfig = gameConfig;
	        _toastsSystem = toastsSystem;
	        _stageController = stageController;
	        _isBackKeyBlocked = true;
			
			Create(menuNodesFactory, topPanel);
		}

		/// <summary>
		/// The stats must be stored before the event fires, because OnRaceStatsUpdated reads
		/// _raceStats.
		/// </summary>
		public void Update(RaceStats stats)
		{
			_raceStats = stats;
			RaceStatsUpdated();
			StartAnimation();
		}

		async void ShowRateUs()
		{
			await _rateUsHandler.DoRateUsIfNeeded();
		}

		async void ShowBeSocial()
		{
			await FuncEx.Do(FuncEx.Wrap(FuncEx.Make(() => _socialConnector.BeSocial()), _uiExceptionHandlerFacade.ConnectionLostPopup));
		}

		public override void Update(GameTime time)
		{
			// While the level-up popup exists, the counters and the bar are paused and only the
			// popup advances.
			if (_levelUpPopup != null)
			{
				_levelUpPopup.Update(time);
				if (_levelUpPopup.IsDone)
				{
					// Once the popup is done, the label and bar are rebuilt for the new level with
					// the same index clamp as StartAnimation.
					_level.EditedLine.Text = _profile.Level.ToCommaSeparatedString();
					var levelIdx = _profile.Level - 1;
					_levelConfig = levelIdx < _levelsConfig.Levels.Length ? _levelsConfig.Levels[levelIdx] : _levelsConfig.Levels[_levelsConfig.Levels.Length - 1];
					
					_levelProgress.Numeric.SetValues(0, _profile.Experience, _levelConfig.Points);

					_levelUpPopup.Destroy();
					_levelUpPopup = null;
					// Index 4 means the profile has just reached level 5, which also triggers the
					// social prompt.
					if (levelIdx == 4)
					{
						ShowBeSocial();
					}
					ShowRateUs();
					EnableControls(true);
					_isBackKeyBlocked = false;
				}
				base.Update(time);
				return;
			}

			if (_upgradeCarPopup != null)
			{
				_upgradeCarPopup.Update(time);
			}

			_distanceAnimator.Update(time);
			_killScoreAnimator.Update(time);
			_bonusAnimator.Update(time);
			_coinsAnimator.Update(time);
			// The king-coins counter is only started when king coins were collected, so it is only
			// advanced in that case.
			if (_raceStats != null && _raceStats.KingCollectedCoins > 0)
			{
				_kingCoinsAnimator.Update(time);
			}
			_totalScoreAnimator.Update(time);

			// Each of the six counters must report finished before the post-count steps run.
			var animationsDone = _distanceAnimator.IsFinished && _killScoreAnimator.IsFinished
			                     && _bonusAnimator.IsFinished && _coinsAnimator.IsFinished 
                                 && _totalScoreAnimator.IsFinished && _kingCoinsAnimator.IsFinished;
			if (animationsDone)
			{
				if (!_animationsDone)
				{
					OnAnimationsDone();
					_animationsDone = true;
				}

				if (_animateExperience)
				{
					_levelProgressAnimation += (float) time.ElapsedTime.TotalSeconds;
					if (_levelProgressAnimation >= 1.0f)
					{
						_levelProgressAnimation = 1;
						// The target is capped at Points in ProcessLevelUp, so reaching it means a
						// level-up. Experience resets to 0 and any excess is dropped: from 80 with
						// a score of 50 and 100 points, the target is 100 and the 30 extra are
						// lost.
						if (_animateExperienceTo >= _levelConfig.Points)
						{
							_profile.Level++;
							_profile.Experience = 0;

							_onboarding = _levelConfig.Tutorial;

							// The onboarding code becomes 6 if any shop vehicle has the new level
							// as its unlock level; otherwise the level's Tutorial value stays.
							for (var i = 0; i < _shopConfig.Vehicles.Length; i++)
							{
								var vehicle = _shopConfig.Vehicles[i];
								if (vehicle.Level == _profile.Level)
								{
									_onboarding = 6;
									break;
								}
							}

							var unlockedFeature = _levelsConfig.GetUnlockedFeature(_profile.Level);
							_levelUpPopup = new LevelUpPopup();
							_levelUpPopup.Create(_menuNodesFactory, _topPanel, _currenciesConfig, _profile, _levelConfig, unlockedFeature, _toastsSystem, UpdateProfile, _onboarding);
						}
						else
						{
							ShowUpgradeCarPopup();
							_profile.Experience = _animateExperienceTo;
							UpdateProfile(_onboarding);
							EnableControls(true);
							_isBackKeyBlocked = false;
						}
						SoundsCommon.StopProgress();
						_animateExperience = false;
					}
					// Linear fill: from 80 toward 100 at progress 0.5, the bar shows 90.
					var level = _animateExperienceFrom + (_animateExperienceTo - _animateExperienceFrom) * _levelProgressAnimation;

					_levelProgress.Numeric.SetValues(0, level, _levelConfig.Points);
				}
			}
			base.Update(time);
		}

		void ShowUpgradeCarPopup()
		{
			// Counts races and offers the popup only above level 3 once the GameConfig threshold
			// is reached. The count resets even when every car is already upgraded.
			_profile.RacesBeforeUpgradePopup++;
			if (_profile.Level > 3 && _profile.RacesBeforeUpgradePopup >= _gameConfig.RacesBeforeUpgradePopup)
			{
				_profile.RacesBeforeUpgradePopup = 0;
				if (!IsCarsUpgraded())
				{
					_upgradeCarPopup = new UpgradeCarPopup();
					_upgradeCarPopup.Create(_menuNodesFactory, _topPanel);
					_upgradeCarPopup.Upgrade += UpgradeCarPressed;
					_upgradeCarPopup.Close += CloseUpgradeCarPopup;
				}
			}
		}

		/// <summary>
		/// True only if every vehicle is purchased and each upgrade level equals its config array
		/// length plus one. VehiclesParams and the shop's Vehicles are matched by index. With no
		/// vehicles it returns true.
		/// </summary>
		bool IsCarsUpgraded()
		{
			for (var i = 0; i < _userInfoHolder.Profile.VehiclesParams.Length; i++)
			{
				var isUpgraded = _userInfoHolder.Profile.VehiclesParams[i].Purchased &&
						_userInfoHolder.Profile.VehiclesParams[i].MachineGunLevel == _shopConfig.Vehicles[i].MachineGun.Upgrades.Length + 1 &&
						_userInfoHolder.Profile.VehiclesParams[i].ShieldLevel == _shopConfig.Vehicles[i].Shield.Length + 1 &&
						_userInfoHolder.Profile.VehiclesParams[i].SideGunsLevel == _shopConfig.Vehicles[i].SideGuns.Upgrades.Length + 1 &&
						_userInfoHolder.Profile.VehiclesParams[i].WeaponLevel == _shopConfig.Vehicles[i].Weapon.Length + 1
						;
				if (!isUpgraded)
					return false;
			}
			return true;
		}
		

		/// <summary>
		/// The popup is closed before quitting, with a request to open the shop.
		/// </summary>
		async void UpgradeCarPressed()
		{
			CloseUpgradeCarPopup();
			QuitImpl(true);
		}

		void CloseUpgradeCarPopup()
		{
			_upgradeCarPopup.Close -= CloseUpgradeCarPopup;
			_upgradeCarPopup.Destroy();
			_upgradeCarPopup = null;
		}

		/// <summary>
		/// Popups are drawn after the panel so they appear on top of it.
		/// </summary>
		public override void Draw(GameTime time, Batcher batcher)
		{
			base.Draw(time, batcher);
			if (_levelUpPopup != null)
			{
				_levelUpPopup.Draw(time, batcher);
			}
			
			if (_upgradeCarPopup != null)
			{
				_upgradeCarPopup.Draw(time, batcher);
			}
		}

		void OnAnimationsDone()
		{
			var score = _raceStats.TotalScore;
			_lastScore = _profile.HighScore;
			// Only a score strictly greater than the stored high score counts as a record; it
			// saves the selected vehicle's id, shield and machine-gun levels as VehicleWon.
			if (_profile.HighScore < score)
			{
				var vehicle = new Social.Network.Api.Common.Dto.Vehicle();
				var vehicleParams = _profile.VehiclesParams[_profile.SelectedVehicle];
				_profile.HighScore = score;
				vehicle.Id = _profile.SelectedVehicle;
				vehicle.ShieldLevel = vehicleParams.ShieldLevel;
				vehicle.MachineGun = vehicleParams.MachineGunLevel;
				_profile.VehicleWon = vehicle;

				// The enter action of the "highScore" state is looked up before the event that
				// enters that state is sent.
				var actionNode = ((AbstractState) _highScore.StateMachine).FindStateById("highScore");
				_highscoreAnimation = actionNode.EnterAction;
				_highScore.StateMachine.SendEvent(new ParamEvent<string>("highScore"));
				SoundsCommon.PlayHighScore();
			}
			ProcessLevelUp();
		}

		void ProcessLevelUp()
		{
			_animateExperience = true;
			SoundsCommon.StartProgress();
			_animateExperienceFrom = _profile.Experience;
			// The target is the current experience plus the total score, capped at the level's
			// Points so that the bar never overfills.
			_animateExperienceTo = _profile.Experience + _raceStats.TotalScore;
            if (_animateExperienceTo > _levelConfig.Points)
            {
                _animateExperienceTo = _levelConfig.Points;
            }
			
			_levelProgressAnimation = 0;
		}

		/// <summary>
		/// Moves the OK button and the button animation node between their enabled and disabled
		/// states, and sets the touch gate.
		/// </summary>
		void EnableControls(bool enable)
		{
			if (enable)
			{
				_ok.StateMachine.SendEvent(new ParamEvent<string>("up"));
				_buttonAnimation.StateMachine.SendEvent(new ParamEvent<string>("anim"));
			}
			else
			{
				_ok.StateMachine.SendEvent(new ParamEvent<string>("dis"));
				_buttonAnimation.StateMachine.SendEvent(new ParamEvent<string>("empty"));
			}
			_controlsEnabled = enable;
		}

		public override void SendEvent(AbstractTouchEvent e)
		{
			// Touches go to the level-up popup first, then to the upgrade popup, and reach the
			// panel only when neither is open and controls are enabled.
			if (_levelUpPopup != null)
			{
				_levelUpPopup.SendEvent(e);
			}
			else if (_upgradeCarPopup != null)
			{
				_upgradeCarPopup.SendEvent(e);
			}
			else
			{
				if (_controlsEnabled)
					base.SendEvent(e);
			}
		}

		/// <summary>
		/// Closing while the upgrade popup is open dismisses only that popup. Otherwise the panel
		/// closes and quits without opening the shop.
		/// </summary>
		protected override void FireClose()
		{
			if (_upgradeCarPopup != null)
			{
				CloseUpgradeCarPopup();
			}
			else
			{
				base.FireClose();
				QuitImpl(false);
			}
		}	
  	}
}
