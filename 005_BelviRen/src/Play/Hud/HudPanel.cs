/*
 * Runs the in-race heads-up display: it loads the HUD and countdown scenes, refreshes health,
 * score, coin and rival readouts every frame, and layers modal screens over the race. Create picks
 * how the race opens: with a tutorial, with a booster start screen, or at once; each path ends in
 * PlayStage.Start. Popups use one shared sub-panel slot plus separate gas-station slots, and
 * Update, Draw and SendEvent route each frame and touch by which of those fields are non-null. The
 * race is unpaused when the countdown reaches its final state, which is why closing the gas
 * station screen and saving the race both restart the countdown. EndRace chains continue, loser,
 * brag and summary screens, and the summary passes quitting on to the stage controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pulse;
using Pulse.Content;
using Pulse.Events;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using BelviRen.Advertising;
using BelviRen.Challenge;
using BelviRen.Common;
using BelviRen.Common.Contests;
using BelviRen.Common.Lobby.Shop.Enums;
using BelviRen.Common.Play.Hud;
using BelviRen.Common.Social.Analytics;
using BelviRen.Common.Social.Analytics.Events;
using BelviRen.Downloading.Icons;
using BelviRen.Lobby;
using BelviRen.Lobby.Exchange;
using BelviRen.Lobby.Shop;
using BelviRen.Menu;
using BelviRen.Play;
using BelviRen.Play.Boosters;
using BelviRen.Play.Configs;
using BelviRen.Play.Hud;
using BelviRen.Play.Hud.GasStation;
using BelviRen.Play.Hud.Popups;
using BelviRen.Play.Obstacles;
using BelviRen.Play.Rivals;
using BelviRen.Play.Tutorials;
using BelviRen.Social;
using BelviRen.Social.Analytics;
using BelviRen.Social.Analytics.Events;
using BelviRen.Social.Services;
using BelviRen.Utils;

namespace BelviRen.Play.Hud
{
	public class HudPanel
	{
		/// <summary>
		/// The empty default handler means Invoke in OnBoostersPurchased can run even when no
		/// listener has subscribed.
		/// </summary>
		public event Action<List<Booster.Type>> BoostersPurchased = p => { };

		//---------------------------------------------------------------------
		//
		// Constructors
		//
		//---------------------------------------------------------------------

		public HudPanel(Bootstrapper bootstrapper,
						IUserInfoHolder userInfoHolder,
						IAuthorizationHolder authorizationHolder,
						IRateUsHandler rateUsHandler,
						IAnalyticsService analyticsService,
						TopPanel topPanel,
						IContestsInfoHolder contestsInfoHolder,
						MenuNodesFactory menuFactory,
						ToastsSystem toastsSystem,
						ChallengeSystem challengeSystem,
						RivalsHolder rivalsHolder,
						IStageController stageController,
						IGenericEventsFactory eventsFactory,
						ISocialConnector socialConnector,
						IUIExceptionHandlerFacade uiExceptionHandlerFacade)
		{
			_bootstrapper = bootstrapper;
			_userInfoHolder = userInfoHolder;
			_authorizationHolder = authorizationHolder;
			_rateUsHandler = rateUsHandler;
			_analyticsService = analyticsService;
			_topPanel = topPanel;
			_contestsInfoHolder = contestsInfoHolder;
			_menuFactory = menuFactory;
			_toastsSystem = toastsSystem;
			_challengeSystem = challengeSystem;
			_rivalsHolder = rivalsHolder;
			_stageContoller = stageController;
			_eventsFactory = eventsFactory;
			_socialConnector = socialConnector;
			_uiExceptionHandlerFacade = uiExceptionHandlerFacade;
			// The top panel reports Race as its initiator while the race runs; ShowRaceSummary
			// switches it to RaceSummary and OnGameQuit clears it.
			_topPanel.SetInitiator(GenericEvent.EventInitiator.Race);
		}

		//---------------------------------------------------------------------
		//
		// Properties
		//
		//---------------------------------------------------------------------

		public bool IsGasStationTutorialShown => _gasStationTutorial != null;

		/// <summary>
		/// True while the shared sub-panel slot or the gas station screen is occupied; the gas
		/// station label alone does not count.
		/// </summary>
		public bool IsPopupOpened => _subPanel != null || _gasStationScreen != null;

		//---------------------------------------------------------------------
		//
		// API
		//
		//---------------------------------------------------------------------

		public void Create(IContentManager contentManager,
						   PlayStage playStage,
						   ObstaclesManager obstaclesManager,
						   RaceStats raceStats,
						   CurrenciesConfig currenciesConfig,
						   LevelsConfig levelsConfig,
						   GameConfig gameConfig,
						   ShopConfig shopConfig,
						   AdvertisingManager advertisingManager,
						   Background background,
						   MessageConfig messageConfig,
						   string raceId)
		{
			var profile = _userInfoHolder.Profile;
			_background = background;
			_contentManager = contentManager;
			_playStage = playStage;
			_obstaclesManager = obstaclesManager;
			_raceStats = raceStats;
			_profile = profile;
			_currenciesConfig = currenciesConfig;
			_levelsConfig = levelsConfig;
			_gameConfig = gameConfig;
			_shopConfig = shopConfig;
			_advertisingManager = advertisingManager;
			_messageConfig = messageConfig;
			_raceId = raceId;
			// The HUD scene must be loaded and initialized before the FindById lookups below
			// resolve its child nodes.
			_scene = _contentManager.Load<Node>("ui.scene");
			_scene.Initialize();
			var runningContestInfo = _contestsInfoHolder.RunningContestInfo;
			// The contest panel is built only if a contest is running when the race is created;
			// later calls still check it for null and for the contest being initialized.
			if (runningContestInfo != null)
			{
				_contestPanel = new ContestPanel(contentManager, _contestsInfoHolder, _menuFactory, _bootstrapper.Resolve<IUserAvatarProvider>(), _userInfoHolder, _bootstrapper.Resolve<IDownloadTaskCreator>());
			}
			_countdownNode = _contentManager.Load<Node>("countdown.scene");
			_countdownNode.Initialize();
			// Plays the countdown animation at three times its authored speed.
			_countdownNode.TransformModel.TimeScale = 3f;
			// States "3", "2" and "1" each play the countdown sound as they start, and "go"
			// finishes the countdown once it has been fully entered.
			var startState = _countdownNode.StateMachine.FindStateById("3");
			startState.Entering += GameSounds.PlayCountDown;
			var preGo = _countdownNode.StateMachine.FindStateById("2");
			preGo.Entering += GameSounds.PlayCountDown;
			var preGo2 = _countdownNode.StateMachine.FindStateById("1");
			preGo2.Entering += GameSounds.PlayCountDown;
			var gameStartState = _countdownNode.StateMachine.FindStateById("go");
			// OnCountDownFinished is the only place in this class that unpauses the race when a
			// countdown completes.
			gameStartState.Entered += OnCountDownFinished;
			_hits = _scene.FindById<ProgressBarNode>("hpBar");
			_pause = _scene.FindById<ButtonNode>("pauseBtn");
			// The pause button opens the stage's pause screen instead of pausing directly.
			_pause.Clicked += PauseOnClicked;
			_score = _scene.FindById<TextRendererNode>("score");
			_coins = _scene.FindById<TextRendererNode>("coins");
			_kingCoins = _scene.FindById<TextRendererNode>("kingCoin");
			_scoreNode = _scene.FindById("st_score");
			_rival = _scene.FindById("next_rival");
			// The distance and contest-time labels are children of the rival node, so hiding that
			// node hides both.
			_distance = _rival.FindById<TextRendererNode>("distance");
			_contestTimeLeft = _rival.FindById<TextRendererNode>("contTime");
			// A first-time player gets the tutorial, which starts the race with no boosters when
			// it is done. Otherwise the start screen appears if the Boosters feature is unlocked
			// at the profile's level, and if not, the race starts at once with no boosters.
			if (!_profile.TutorialSeen)
			{
				ShowTutorial();
			}
			else if (_levelsConfig.IsFeatureUnlocked(LevelsConfig.Feature.Boosters, _profile.Level))
			{
				ShowStartScreen();
			}
			else
			{
				StartRace(false, false, false);
			}
			// The gas station onboarding is built early but held back; ShowGasStationTutorial
			// makes it active only when the label asks for tutorial mode.
			if (!_profile.GasStationTutorialSeen)
			{
				_cachedGasStationTutorial = new OnBoarding();
				_cachedGasStationTutorial.Create(_menuFactory, 9);
			}
			// The race id stays stored until ShowRaceSummary clears it.
			_userInfoHolder.SetRaceId(_raceId);
		}

		//---------------------------------------------------------------------

		private void UpdateContestsView()
		{
			if (_contestPanel != null && _contestsInfoHolder.IsContestRunningAndInitialized() && _contestPanel != null)
			{
				_contestPanel.UpdateContestView();
			}
			if (_scoreNode != null)
			{
				// Switches the score block between its "kingcoins" look during an initialized
				// contest and its "default" look otherwise; this runs at the end of every Update.
				_scoreNode.StateMachine.SendEvent(new ParamEvent<string>(_contestsInfoHolder.IsContestRunningAndInitialized() ? "kingcoins" : "default"));
			}
		}

		private void ShowTutorial()
		{
			var tutorial = new Tutorial();
			tutorial.Create(_menuFactory, _playStage.Player);
			_tutorial = tutorial;
		}

		/// <summary>
		/// The event is sent only when the state changes, so the rival node's state machine is not
		/// sent the same event every frame. The field starts at Distance, so a first request for
		/// Distance sends nothing.
		/// </summary>
		private void SetRivalState(RivalState state)
		{
			if (_rivalState != state)
			{
				_rivalState = state;
				switch (state)
				{
					case RivalState.Distance:
						_rival.StateMachine.SendEvent(new ParamEvent<string>("nextRival"));
						break;
					case RivalState.Score:
						_rival.StateMachine.SendEvent(new ParamEvent<string>("highScore"));
						break;
					case RivalState.Contest:
						_rival.StateMachine.SendEvent(new ParamEvent<string>("contest"));
						break;
				}
			}
		}

		//---------------------------------------------------------------------

		private enum RivalState
		{
			Distance = 0,
			Score,
			Contest
		}

		//---------------------------------------------------------------------

		private void ShowStartScreen()
		{
			var startScreen = new StartScreen();
			startScreen.Create(_menuFactory, _topPanel, _profile, _currenciesConfig);
			startScreen.Close += CloseStartScreen;
			_startScreen = startScreen;
		}

		private void CloseStartScreen()
		{
			// The start screen's toggles become the race's boosters; they are read and tracked
			// before Destroy, and the field is then set to null so Update, Draw and SendEvent stop
			// routing to it.
			StartRace(_startScreen.IsQuickStartEnabled, _startScreen.IsTimeBoosterEnabled, _startScreen.IsDoubleScoreEnabled);
			TrackSelectedBoosters();
			_startScreen.Destroy();
			_startScreen = null;
		}

		private void StartRace(bool quickStart, bool timeBooster, bool doubleScore)
		{
			_playStage.Start(quickStart, timeBooster, doubleScore);
		}

		private void TrackSelectedBoosters()
		{
			// Sends one analytics event for each enabled booster.
			if (_startScreen.IsQuickStartEnabled)
			{
				TrackStartRaceBooster(StartScreen.BoosterType.QuickStart, _startScreen.IsQuickStartFree);
			}
			if (_startScreen.IsDoubleScoreEnabled)
			{
				TrackStartRaceBooster(StartScreen.BoosterType.DoubleScore, _startScreen.IsDoubleScoreFree);
			}
			if (_startScreen.IsTimeBoosterEnabled)
			{
				TrackStartRaceBooster(StartScreen.BoosterType.BoosterTime, _startScreen.IsTimeFree);
			}
		}

		private void TrackStartRaceBooster(StartScreen.BoosterType boosterType, bool isFree)
		{
			var eventToken = EventTokenGenerator.GenerateEventToken();
			// A free booster is logged as a bonus; a paid one is logged as a gem conversion priced
			// from the currencies config. For example, a paid QuickStart records
			// _currenciesConfig.QuickStart gems against the current race id.
			if (isFree)
			{
				_analyticsService.TrackEvent(new BonusEvent(_userInfoHolder, eventToken, BonusEvent.Category.RaceStart, boosterType.ToString(), 1, 0, null, null));
			}
			else
			{
				_analyticsService.TrackEvent(new ConversionEvent(_userInfoHolder, eventToken, ExchangeScreen.Source.RaceStart, boosterType.ToString(), 1, Currency.Gems, GetGemsAmountForBooster(boosterType), _raceId));
			}
		}

		private int GetGemsAmountForBooster(StartScreen.BoosterType boosterType)
		{
			switch (boosterType)
			{
				case StartScreen.BoosterType.QuickStart:
					return _currenciesConfig.QuickStart;
				case StartScreen.BoosterType.DoubleScore:
					return _currenciesConfig.DoubleScore;
				case StartScreen.BoosterType.BoosterTime:
					return _currenciesConfig.BoosterTime;
				default:
					// Only the three start-screen boosters have a price; any other value throws.
					throw new ArgumentException("Provided start screen booster type is not supported.");
			}
		}

		private void CloseTutorialScreen()
		{
			// Marking the tutorial seen here means the next race skips it; TryShowBrag sets the
			// same flag if the race ends first.
			_profile.TutorialSeen = true;
			_tutorial.Destroy();
			_tutorial = null;
			StartRace(false, false, false);
		}

		private void OnCountDownFinished()
		{
			StopCountDown();
			// When the race was revived through the continue popup, the saved race is restored
			// only once the countdown reaches "go", just before the race is unpaused.
			if (_saveRace)
			{
				_playStage.SaveRace();
				_saveRace = false;
			}
			_playStage.Pause(false);
			GameSounds.PlaySounds();
		}

		public void StopCountDown()
		{
			// A null _countdown is the "no countdown running" signal that Update, Draw and
			// SendEvent check.
			_countdown = null;
		}

		public void ShowGasStationLabel()
		{
			// Called from outside when a gas station appears. Its two events lead to
			// ShowGasStationPopup (open the station) and CloseGasStationLabel (dismiss it).
			_gasStationLabelScreen = _bootstrapper.Resolve<GasStationLabelScreen>();
			_gasStationLabelScreen.Create(_menuFactory);
			_gasStationLabelScreen.GasStationLabelClosed += CloseGasStationLabel;
			_gasStationLabelScreen.BtnGasStationPressed += ShowGasStationPopup;
			if (_gasStationLabelScreen.TutorialMode)
			{
				ShowGasStationTutorial();
			}
		}

		private void ShowGasStationTutorial()
		{
			// The race stays paused until the station popup closes and its countdown finishes; the
			// flag is saved so the tutorial is not shown again.
			_playStage.Pause(true);
			_profile.GasStationTutorialSeen = true;
			// If the cached onboarding was never created, the active tutorial stays null and
			// nothing is shown.
			_gasStationTutorial = _cachedGasStationTutorial;
		}

		//---------------------------------------------------------------------

		private void AddFreeBoosters()
		{
			_profile.FreeMegaMagnet++;
			_profile.FreeSuperNitro++;
			_profile.FreeFirePower++;
			_profile.FreeExtraKillScore++;
		}

		private void ShowGasStationPopup()
		{
			try
			{
				// The initiator comes from the label's current animation state and is kept for the
				// Opened and Closed events, so it must be read before the label is closed.
				_raceStats.GasStationsClicked++;
				_gasStationInitiator = GetInitiatorByStateId(_gasStationLabelScreen.GetCurrentState());
				if (_gasStationLabelScreen != null)
				{
					CloseGasStationLabel();
				}
				_gasStationScreen = _bootstrapper.Resolve<GasStationScreenBase>();
				// The screen receives the number of restores it reported through
				// OnGasStationPopupBtnPressed.
				_gasStationScreen.Create(_menuFactory, _topPanel, _currenciesConfig, _userInfoHolder, _gasStationRestoresCount, _analyticsService);
				_gasStationScreen.GasStationPopupBtnPressed += OnGasStationPopupBtnPressed;
				_gasStationScreen.Close += CloseGasStationScreen;
				_gasStationScreen.BoostersPurchased += OnBoostersPurchased;
				_gasStationScreen.SwitchToState("popup");
				// Pending race coins are paid out at the profile's coin multiplier and then zeroed
				// so they are not paid twice. For example, 40 pending coins at CoinsLevel 3 add
				// 120.
				_profile.AddCoins(_raceStats.CoinsToAdd * _profile.CoinsLevel);
				_raceStats.CoinsToAdd = 0;
				_playStage.Pause(true);
				GameSounds.StopSounds();
				HideGasStationTutorial();
				_analyticsService.TrackEvent(_eventsFactory.CreatePredefined(GenericEvent.EventName.GasStationClick)
					.AddEventValue(GenericEvent.EventValue.Opened)
					.AddEventInitiator(_gasStationInitiator));
			}
			catch (Exception ex)
			{
				// Any failure, including an unknown label state from GetInitiatorByStateId, is
				// logged as a Failed click and then rethrown to the caller.
				_analyticsService.TrackEvent(_eventsFactory.CreatePredefined(GenericEvent.EventName.GasStationClick)
					.AddEventValue(GenericEvent.EventValue.Failed)
					.AddAdditionalParams(ex.Message));
				throw;
			}
		}

		private GenericEvent.EventInitiator GetInitiatorByStateId(string stateId)
		{
			// Maps the label's animation state to the analytics initiator: "default" is the full
			// banner, "anim" the small banner and "countDown" the banner counter.
			switch (stateId)
			{
				case "default":
					return GenericEvent.EventInitiator.FullBanner;
				case "anim":
					return GenericEvent.EventInitiator.SmallBanner;
				case "countDown":
					return GenericEvent.EventInitiator.BannerCounter;
				default:
					throw new NotSupportedException("The following state is note supported: " + stateId);
			}
		}

		private void CloseGasStationLabel()
		{
			_gasStationLabelScreen.BtnGasStationPressed -= ShowGasStationPopup;
			_gasStationLabelScreen.GasStationLabelClosed -= CloseGasStationLabel;
			_gasStationLabelScreen.Destroy();
			_gasStationLabelScreen = null;
			// Clearing the spawned flag in the race stats lets another gas station be spawned.
			_raceStats.GasStationSpawned = false;
		}

		private void OnGasStationPopupBtnPressed(int restoreCount)
		{
			_gasStationRestoresCount = restoreCount;
			_playStage.Pause(true);
			// Keeps the race paused and puts the screen back into its popup state after the screen
			// reports a restore count.
			_gasStationScreen.SwitchToState("popup");
		}

		private void CloseGasStationScreen()
		{
			_gasStationScreen.Destroy();
			_gasStationScreen.GasStationPopupBtnPressed -= OnGasStationPopupBtnPressed;
			_gasStationScreen.Close -= CloseGasStationScreen;
			_gasStationScreen.BoostersPurchased -= OnBoostersPurchased;
			_gasStationScreen.SwitchToState("default");
			_gasStationScreen = null;
			// Restarting the countdown is what eventually unpauses the race; ShowCountDown does
			// nothing while a sub-panel is open.
			ShowCountDown();
			_analyticsService.TrackEvent(_eventsFactory.CreatePredefined(GenericEvent.EventName.GasStationClick)
				.AddEventValue(GenericEvent.EventValue.Closed)
				.AddEventInitiator(_gasStationInitiator));
		}

		private void HideGasStationTutorial()
		{
			if (_gasStationTutorial == null)
			{
				return;
			}
			_gasStationTutorial.Destroy();
			_gasStationTutorial = null;
			// The cached copy is dropped as well, so the onboarding cannot be shown again for this
			// panel.
			_cachedGasStationTutorial = null;
		}

		private void OnBoostersPurchased(List<Booster.Type> types)
		{
			// Passes the gas station's purchased booster types on to this panel's own listeners.
			BoostersPurchased.Invoke(types);
		}

		private void Pause()
		{
			_playStage.Pause(true);
			GameSounds.StopMusic();
		}

		private void Resume()
		{
			_playStage.Pause(false);
			GameSounds.PlayMusic();
		}

		private void PauseOnClicked()
		{
			SoundsCommon.PlayButtonClick();
			_playStage.ShowPauseScreen();
		}

		private void TryShowBragPopup(GameRival[] rivals)
		{
			try
			{
				var bragPopup = _bootstrapper.Resolve<BragPopup>();
				bragPopup.Create(_menuFactory, _topPanel, rivals, _messageConfig);
				// Bragging removes the listed rivals from the holder so they are not offered
				// again.
				bragPopup.BragBtnClicked += () =>
				{
					foreach (var rival in rivals)
					{
						_rivalsHolder.Remove(rival);
					}
				};
				bragPopup.Close += () =>
				{
					CloseSubPanel();
					ShowRaceSummary();
				};
				// If resolving or creating the popup throws, the exception is ignored and the
				// summary is shown instead, so the end-of-race flow still continues.
				ShowSubPanel(bragPopup);
				return;
			}
			catch (Exception)
			{
			}
			ShowRaceSummary();
		}

		private void ShowSubPanel(HudSubPanel panel)
		{
			// Opening any sub-panel cancels a running countdown, so the race is not unpaused
			// behind the popup.
			StopCountDown();
			_subPanel = panel;
		}

		public void ShowCountDown()
		{
			// No countdown starts while a gas station screen or sub-panel is showing. When it
			// starts, the shared countdown node restarts from its first state.
			if (_gasStationScreen == null && _subPanel == null)
			{
				_countdown = _countdownNode;
				_countdown.RestartStateMachine();
			}
		}

		private void ShowRaceSummary()
		{
			// Ends the race-id association that Create set up.
			_userInfoHolder.ClearRaceId();
			_topPanel.SetInitiator(GenericEvent.EventInitiator.RaceSummary);
			var summary = new RaceSummaryPanel(_socialConnector, _userInfoHolder, _authorizationHolder, _rateUsHandler, _analyticsService, _contestsInfoHolder, _uiExceptionHandlerFacade);
			summary.Create(_menuFactory, _topPanel, _levelsConfig, _currenciesConfig, _profile, _shopConfig, _toastsSystem, _stageContoller, _gameConfig);
			summary.Quit += OnGameQuit;
			summary.UpdateProfile += OnUpdateProfile;
			summary.Update(_raceStats);
			ShowSubPanel(summary);
			_challengeSystem.OnSummaryScreenOpened();
			// The high score is compared before the summary updates anything else. For example, a
			// total of 12,000 against a high score of 10,000 reports 12,000 to the challenge
			// system.
			if (_raceStats.TotalScore > _profile.HighScore)
			{
				_challengeSystem.BeatHighscore(_raceStats.TotalScore);
			}
		}

		private void OnGameQuit(int onboarding, bool needOpenShop)
		{
			_stageContoller.Quit(onboarding, needOpenShop);
			_topPanel.ClearInitiator();
		}

		private void OnUpdateProfile(int onboarding)
		{
			_stageContoller.UpdateProfile(onboarding);
		}

		public void EndRace()
		{
			// The end-of-race flow branches three ways: the continue popup if the Continue feature
			// is unlocked; otherwise the loser popup while the profile level is at most MaxLives;
			// otherwise the brag step directly. Each branch eventually reaches TryShowBrag or the
			// summary.
			if (_levelsConfig.IsFeatureUnlocked(LevelsConfig.Feature.Continue, _profile.Level))
			{
				var continuePopup = _bootstrapper.Resolve<ContinuePopup>();
				// The popup receives the count of paid restores so far, which OnSaveRace
				// increases.
				continuePopup.Create(_obstaclesManager.Rival, _obstaclesManager.RivalDistance, _restoresCount, _menuFactory, _currenciesConfig, _levelsConfig, _gameConfig, _advertisingManager);
				// Save pauses the race and begins the save; RepairAnimationDone resumes through
				// the countdown; Close gives up and moves on to bragging.
				continuePopup.Save += OnSaveRaceBegin;
				continuePopup.RepairAnimationDone += OnSaveRace;
				continuePopup.Close += OnCloseSaveRace;
				_background.StopDamageAnimation();
				ShowSubPanel(continuePopup);
			}
			else if (_profile.Level <= _currenciesConfig.MaxLives)
			{
				TryShowLooserPopup();
			}
			else
			{
				TryShowBrag();
			}
		}

		private void TryShowLooserPopup()
		{
			try
			{
				var looserScreen = _bootstrapper.Resolve<LooserPopup>();
				looserScreen.Create(_menuFactory, _topPanel);
				looserScreen.Close += OnCloseLooserPopup;
				ShowSubPanel(looserScreen);
				return;
			}
			catch (Exception)
			{
			}
			// Reached only when the loser popup could not be created.
			ShowRaceSummary();
		}

		private void OnCloseSaveRace()
		{
			CloseSubPanel();
			TryShowBrag();
		}

		private void OnCloseLooserPopup()
		{
			CloseSubPanel();
			TryShowBrag();
		}

		public void TryShowBrag()
		{
			var rivalsForBrag = _rivalsHolder.GetRivalsToBrag();
			// The threshold is the stored high score plus this race's total. For example, a high
			// score of 1,000 and a race total of 300 give 1,300, so a rival at 1,250 is kept and
			// one at 1,400 is dropped.
			var score = _profile.HighScore + _raceStats.TotalScore;
			// Keeps only rivals whose BotId is 0, sorted so the highest qualifying score comes
			// first.
			var filteredRivals = rivalsForBrag.OrderByDescending(t => t.Score).Where(t => t.BotId == 0).Where(t => t.Score < score).ToList();
			if (!_profile.TutorialSeen)
			{
				_profile.TutorialSeen = true;
			}
			if (filteredRivals != null && filteredRivals.Count > 0)
			{
				TryShowBragPopup(filteredRivals.ToArray());
			}
			else
			{
				ShowRaceSummary();
			}
		}

		private void OnSaveRaceBegin()
		{
			_playStage.Pause(true);
			// The stage begins the save now, while the race is restored only after the countdown,
			// through the _saveRace flag.
			_playStage.BeginSaveRace();
		}

		private void OnSaveRace(bool free)
		{
			CloseSubPanel();
			ShowCountDown();
			if (!free)
			{
				// Free revives do not count toward _restoresCount, which the next continue popup
				// receives.
				_restoresCount++;
			}
			_saveRace = true;
		}

		private void CloseSubPanel()
		{
			if (_subPanel != null)
			{
				_subPanel.Destroy();
				_subPanel = null;
			}
		}

		//---------------------------------------------------------------------

		public void Destroy()
		{
			// Tears down every screen that may still be open; the gas station label and screen go
			// through their close methods so that their event handlers are removed.
			_scene.Dispose();
			if (_contestPanel != null)
			{
				_contestPanel.Dispose();
			}
			if (_startScreen != null)
			{
				_startScreen.Destroy();
			}
			if (_subPanel != null)
			{
				_subPanel.Destroy();
			}
			if (_countdownNode != null)
			{
				_countdownNode.Dispose();
			}
			if (_tutorial != null)
			{
				_tutorial.Destroy();
			}
			if (_gasStationLabelScreen != null)
			{
				CloseGasStationLabel();
			}
			if (_gasStationScreen != null)
			{
				CloseGasStationScreen();
			}
			if (_cachedGasStationTutorial != null)
			{
				_cachedGasStationTutorial.Destroy();
			}
		}

		//---------------------------------------------------------------------

		public void Update(GameTime time)
		{
			var player = _playStage.Player;
			// Health is shown as the fraction not yet lost. For example, 1 hit out of 4 fills the
			// bar to 0.75.
			float hpProgress = 1f - (float)player.Hits / (float)player.TotalHits;
			_hits.Numeric.SetValues(0f, hpProgress, 1f);
			var rivalDistance = _obstaclesManager.RivalDistance;
			var score = _raceStats.RaceScore;
			var distanceToHighScore = _profile.HighScore - score;
			var runningContestInfo = _contestsInfoHolder.RunningContestInfo;
			// In the last minute of a running contest (strictly between 0 and 60 seconds left),
			// the rival slot shows the whole seconds remaining, so 45.7 seconds reads "45". This
			// takes priority over the next-rival and high-score readouts.
			if (runningContestInfo != null && runningContestInfo.LeftTime.TotalSeconds < 60.0 && runningContestInfo.LeftTime.TotalSeconds > 0.0)
			{
				_contestTimeLeft.EditedLine.Text = ((int)runningContestInfo.LeftTime.TotalSeconds).ToString();
				SetRivalState(RivalState.Contest);
				_rival.Visible = true;
				// A high-score toast and challenge report fire at most once per race, through
				// _highScoreReached, and only if the player already has a positive high score.
				if (distanceToHighScore < 0L && !_highScoreReached && _profile.HighScore > 0L)
				{
					_toastsSystem.ShowHighScore(score);
					_challengeSystem.BeatHighscore(score);
					_highScoreReached = true;
				}
			}
			else if (rivalDistance > 0f)
			{
				SetRivalState(RivalState.Distance);
				var s = (int)rivalDistance;
				_distance.EditedLine.Text = s.ToCommaSeparatedString();
				_rival.Visible = true;
			}
			else if (distanceToHighScore < 500L && !_highScoreReached && _profile.HighScore > 0L)
			{
				if (distanceToHighScore < 0L)
				{
					_toastsSystem.ShowHighScore(score);
					_challengeSystem.BeatHighscore(score);
					_highScoreReached = true;
					distanceToHighScore = 0L;
				}
				SetRivalState(RivalState.Score);
				_distance.EditedLine.Text = distanceToHighScore.ToCommaSeparatedString();
				_rival.Visible = true;
			}
			else
			{
				_rival.Visible = false;
			}
			_coins.EditedLine.Text = _raceStats.CollectedCoins.ToCommaSeparatedString();
			if (_kingCoins != null)
			{
				_kingCoins.EditedLine.Text = _raceStats.KingCollectedCoins.ToCommaSeparatedString();
			}
			_score.EditedLine.Text = _raceStats.RaceScore.ToCommaSeparatedString();
			// The HUD scene is updated every frame even while screens are layered over it.
			_scene.Update(time);
			if (_contestsInfoHolder.IsContestRunningAndInitialized() && _contestPanel != null)
			{
				_contestPanel.Update(time);
			}
			if (_startScreen != null)
			{
				_startScreen.Update(time);
			}
			if (_tutorial != null)
			{
				_tutorial.Update(time);
				// The tutorial closes itself on the frame it reports done, which starts the race.
				if (_tutorial.IsDone)
				{
					CloseTutorialScreen();
				}
			}
			if (_gasStationTutorial != null)
			{
				_gasStationTutorial.Update(time);
			}
			// The gas station label is updated only when no sub-panel is open and no countdown is
			// running, so it stays still during a countdown.
			if (_subPanel != null)
			{
				_subPanel.Update(time);
			}
			else if (_gasStationLabelScreen != null && _countdown == null)
			{
				_gasStationLabelScreen.Update(time);
			}
			if (_countdown != null)
			{
				_countdown.Update(time);
			}
			if (_gasStationScreen != null)
			{
				_gasStationScreen.Update(time);
			}
			UpdateContestsView();
		}

		//---------------------------------------------------------------------

		public void Draw(GameTime time, Batcher batcher)
		{
			// Only one full-screen layer is drawn: the start screen first, then the gas station
			// tutorial, then the race tutorial, and the HUD with its contest panel only when none
			// of these is active.
			if (_startScreen != null)
			{
				_startScreen.Draw(time, batcher);
			}
			else if (_gasStationTutorial != null)
			{
				_gasStationTutorial.Draw(time, batcher);
			}
			else if (_tutorial != null)
			{
				_tutorial.Draw(time, batcher);
			}
			else
			{
				_scene.Draw(time, batcher);
				if (_contestsInfoHolder.IsContestRunningAndInitialized() && _contestPanel != null)
				{
					_contestPanel.Draw(time, batcher);
				}
			}
			// Overlays are drawn above that layer with one winner, in order: sub-panel, gas
			// station label, gas station screen. The countdown is drawn on top of everything.
			if (_subPanel != null)
			{
				_subPanel.Draw(time, batcher);
			}
			else if (_gasStationLabelScreen != null)
			{
				_gasStationLabelScreen.Draw(time, batcher);
			}
			else if (_gasStationScreen != null)
			{
				_gasStationScreen.Draw(time, batcher);
			}
			if (_countdown != null)
			{
				_countdown.Draw(time, batcher);
			}
		}

		//---------------------------------------------------------------------

		public void SendEvent(AbstractTouchEvent touch)
		{
			if (_tutorial == null || _pause != null)
			{
				// An active gas station tutorial can take a touch through FilterEvent; a touch it
				// takes reaches none of the screens below.
				if (_gasStationTutorial == null || !_gasStationTutorial.FilterEvent(touch.Touch))
				{
					// Touches go to the topmost screen only, in this order: start screen,
					// sub-panel, gas station screen (not during a countdown), then the HUD scene.
					if (_startScreen != null)
					{
						_startScreen.SendEvent(touch);
					}
					else if (_subPanel != null)
					{
						_subPanel.SendEvent(touch);
					}
					else if (_gasStationScreen != null && _countdown == null)
					{
						_gasStationScreen.SendEvent(touch);
					}
					else
					{
						_scene.SendEvent(touch);
						// The contest panel ignores touches while a countdown is running.
						if (_contestsInfoHolder.IsContestRunningAndInitialized() && _contestPanel != null && _countdown == null)
						{
							_contestPanel.SendEvent(touch);
						}
					}
				}
			}
			// The gas station label gets touches whenever it exists and no countdown is running,
			// separately from the routing above.
			if (_gasStationLabelScreen != null && _countdown == null)
			{
				_gasStationLabelScreen.SendEvent(touch);
			}
		}

		//---------------------------------------------------------------------

		public bool HandleBackKey()
		{
			// Back on the start screen starts the race with the boosters currently chosen. An open
			// sub-panel decides for itself. Otherwise back opens the pause screen and always
			// counts as handled.
			if (_startScreen != null)
			{
				CloseStartScreen();
				return true;
			}
			if (_subPanel != null)
			{
				return _subPanel.HandleBackKey();
			}
			_playStage.ShowPauseScreen();
			return true;
		}

		//---------------------------------------------------------------------
		//
		// Fields
		//
		//---------------------------------------------------------------------

		private readonly ISocialConnector _socialConnector;

		private readonly Bootstrapper _bootstrapper;

		private readonly IUserInfoHolder _userInfoHolder;

		private readonly IAuthorizationHolder _authorizationHolder;

		private readonly IRateUsHandler _rateUsHandler;

		private readonly IContestsInfoHolder _contestsInfoHolder;

		private readonly IUIExceptionHandlerFacade _uiExceptionHandlerFacade;

		private IContentManager _contentManager;

		private Node _scene;

		private Background _background;

		private ContestPanel _contestPanel;

		private Node _countdownNode;

		/// <summary>
		/// Refers to _countdownNode only while a countdown is running, and is null otherwise.
		/// </summary>
		private Node _countdown;

		private Node _scoreNode;

		private PlayStage _playStage;

		private ProgressBarNode _hits;

		private ButtonNode _pause;

		private TextRendererNode _score;

		private TextRendererNode _coins;

		private TextRendererNode _kingCoins;

		private TextRendererNode _distance;

		private TextRendererNode _contestTimeLeft;

		private MenuNodesFactory _menuFactory;

		private readonly IStageController _stageContoller;

		private readonly IGenericEventsFactory _eventsFactory;

		/// <summary>
		/// The single slot shared by the continue, loser, brag and summary screens; ShowSubPanel
		/// fills it and CloseSubPanel destroys and clears it.
		/// </summary>
		private Screen _subPanel;

		private RaceStats _raceStats;

		private Profile _profile;

		private StartScreen _startScreen;

		/// <summary>
		/// Set when a continue succeeds, and consumed when the countdown reaches "go" so that the
		/// race is restored exactly once.
		/// </summary>
		private bool _saveRace;

		private readonly TopPanel _topPanel;

		private CurrenciesConfig _currenciesConfig;

		/// <summary>
		/// Paid continues in this race, passed to each new continue popup.
		/// </summary>
		private int _restoresCount;

		/// <summary>
		/// The restore count last reported by the gas station screen, passed back to it the next
		/// time it is created.
		/// </summary>
		private int _gasStationRestoresCount;

		private ObstaclesManager _obstaclesManager;

		private LevelsConfig _levelsConfig;

		private GameConfig _gameConfig;

		private readonly RivalsHolder _rivalsHolder;

		private Tutorial _tutorial;

		private readonly IAnalyticsService _analyticsService;

		private Node _rival;

		private RivalState _rivalState;

		/// <summary>
		/// Keeps the high-score toast and challenge report to one per panel.
		/// </summary>
		private bool _highScoreReached;

		private ShopConfig _shopConfig;

		private ToastsSystem _toastsSystem;

		private ChallengeSystem _challengeSystem;

		private GasStationScreenBase _gasStationScreen;

		private GasStationLabelScreen _gasStationLabelScreen;

		private MessageConfig _messageConfig;

		private AdvertisingManager _advertisingManager;

		private string _raceId;

		/// <summary>
		/// Captured when the gas station popup opens, so the Closed event reports the same
		/// initiator as the Opened event.
		/// </summary>
		private GenericEvent.EventInitiator _gasStationInitiator;

		private OnBoarding _gasStationTutorial;

		/// <summary>
		/// The onboarding built in Create, kept until the gas station tutorial is shown and hidden,
		/// or until Destroy.
		/// </summary>
		private OnBoarding _cachedGasStationTutorial;
	}

}
