/*
 * Drives the in-race overlay: it shows hit points, score, coins and the distance to the next rival
 * or the high score, and it sequences the modal screens around a race. Create loads the scenes and
 * picks the opening screen, either the tutorial, the booster start screen or an immediate start.
 * After that, Update, Draw, SendEvent and HandleBackKey are called each frame or on each input,
 * and they forward work to whichever overlay field is non-null. Pausing, continuing and ending a
 * race move from one sub-panel to the next through their Close events, and a shared countdown
 * unpauses play when it finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelviRen.Advertising;
using BelviRen.Challenge;
using BelviRen.Common;
using BelviRen.Common.Portable.Social.Analytics;
using BelviRen.Lobby;
using BelviRen.Lobby.Exchange;
using BelviRen.Lobby.Shop;
using BelviRen.Menu;
using BelviRen.Play.Boosters;
using BelviRen.Play.Configs;
using BelviRen.Play.Hud.Popups;
using BelviRen.Play.Obstacles;
using BelviRen.Play.Rivals;
using BelviRen.Play.Tutorials;
using BelviRen.Social;
using BelviRen.Social.Analytics;
using BelviRen.Social.Services;
using BelviRen.Utils;
using Pulse;
using Pulse.Content;
using Pulse.Fsm;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using Event = Pulse.Events.Event;
using Pulse.Events;
namespace BelviRen.Play.Hud
{
	internal class HudPanel
	{
		/// <summary>
		/// Services passed to the constructor are kept for the popups built later. Everything else
		/// is assigned in Create, so Update, Draw and SendEvent depend on Create having run first.
		/// </summary>
		private readonly ISocialConnector _socialConnector;
		private readonly Bootstrapper _bootstrapper;
		private readonly IUserInfoHolder _userInfoHolder;
		private readonly IAuthorizationHolder _authorizationHolder;
		private readonly IRateUsHandler _rateUsHandler;
		private IContentManager _contentManager;
		private readonly ConfigProvider _configProvider;
		private Node _scene;
		private Background _background;
		private Node _countdownNode;
		/// <summary>
		/// Non-null only while the countdown is playing. It points at _countdownNode, which is
		/// loaded once and restarted each time. ShowSubPanel clears it so that a new panel hides
		/// the countdown.
		/// </summary>
		private Node _countdown;
		private PlayStage _playStage;
		private ProgressBarNode _hits;
		private ButtonNode _pause;
		private TextRendererNode _score;
		private TextRendererNode _coins;
		private TextRendererNode _distance;
		private MenuNodesFactory _menuFactory;
		private IStageController _stageContoller;
		/// <summary>
		/// The single modal panel: pause, save race, loser, brag or summary. Only one is held at a
		/// time, and CloseSubPanel destroys it.
		/// </summary>
		private Screen _subPanel;
		private RaceStats _raceStats;
		private Profile _profile;
		private StartScreen _startScreen;
		/// <summary>
		/// Set when a continue is bought, so that the race is saved only once the countdown reaches
		/// "go".
		/// </summary>
		private bool _saveRace;
		private TopPanel _topPanel;
		private CurrenciesConfig _currenciesConfig;
		/// <summary>
		/// Number of paid continues in this race, handed to every new SaveRacePopup. Free continues
		/// do not raise it.
		/// </summary>
		private int _restoresCount;
		/// <summary>
		/// Last restore count reported by the gas station popup, fed back into the next
		/// GasStationScreen.
		/// </summary>
		private int _gasStationRestoresCount;
		private ObstaclesManager _obstaclesManager;
		private LevelsConfig _levelsConfig;
		private GameConfig _gameConfig;
		private RivalsHolder _rivalsHolder;
		private Tutorial _tutorial;
		private readonly IAnalyticsService _analyticsService;
		private readonly ISilentCrashTracker _silentCrashTracker;
		private Node _rival;
		private RivalState _rivalState;
		/// <summary>
		/// One-shot flag, so that the high-score toast and the challenge update fire once per race.
		/// </summary>
		private bool _highScoreReached;
		private ShopConfig _shopConfig;
		private ToastsSystem _toastsSystem;
		private ChallengeSystem _challengeSystem;
		private GasStationScreen _gasStationScreen;
		private GasStationLabelScreen _gasStationLabelScreen;
		private MessageConfig _messageConfig;
		private AdvertisingManager _advertisingManager;

		/// <summary>
		/// Starts with an empty delegate, so OnBoostersPurchased can invoke it without a null
		/// check.
		/// </summary>
		public event Action<List<Booster.Type>> BoostersPurchased = delegate
		{
		};

		internal HudPanel(ISocialConnector socialConnector, Bootstrapper bootstrapper, IUserInfoHolder userInfoHolder, IAuthorizationHolder authorizationHolder, IRateUsHandler rateUsHandler, ConfigProvider configProvider, IAnalyticsService analyticsService, ISilentCrashTracker silentCrashTracker)
		{
			this._socialConnector = socialConnector;
			this._bootstrapper = bootstrapper;
			this._userInfoHolder = userInfoHolder;
			this._authorizationHolder = authorizationHolder;
			this._rateUsHandler = rateUsHandler;
			this._configProvider = configProvider;
			this._analyticsService = analyticsService;
			this._silentCrashTracker = silentCrashTracker;
		}

		public void Create(Game game, IContentManager contentManager, PlayStage playStage, MenuNodesFactory menuFactory, IStageController stageController, ObstaclesManager obstaclesManager, RaceStats raceStats, Profile profile, CurrenciesConfig currenciesConfig, TopPanel topPanel, LevelsConfig levelsConfig, GameConfig gameConfig, ShopConfig shopConfig, ToastsSystem toastsSystem, ChallengeSystem challengeSystem, AdvertisingManager advertisingManager, Background background, MessageConfig messageConfig, RivalsHolder rivalsHolder)
		{
			this._background = background;
			this._contentManager = contentManager;
			this._playStage = playStage;
			this._menuFactory = menuFactory;
			this._stageContoller = stageController;
			this._obstaclesManager = obstaclesManager;
			this._raceStats = raceStats;
			this._profile = profile;
			this._currenciesConfig = currenciesConfig;
			this._topPanel = topPanel;
			this._levelsConfig = levelsConfig;
			this._gameConfig = gameConfig;
			this._shopConfig = shopConfig;
			this._toastsSystem = toastsSystem;
			this._challengeSystem = challengeSystem;
			this._advertisingManager = advertisingManager;
			this._messageConfig = messageConfig;
			this._rivalsHolder = rivalsHolder;
			// The countdown scene's "3", "2" and "1" states each play the countdown sound on
			// entry. Reaching "go" runs OnCountDownFinished, which is what actually unpauses play.
			this._scene = this._contentManager.Load<Node>("ui.scene");
			this._scene.Initialize();
			this._countdownNode = this._contentManager.Load<Node>("countdown.scene");
			this._countdownNode.Initialize();
			this._countdownNode.TransformModel.TimeScale = 3f;
			this._countdownNode.StateMachine.FindStateById("3").Entering += new Action(GameSounds.PlayCountDown);
			this._countdownNode.StateMachine.FindStateById("2").Entering += new Action(GameSounds.PlayCountDown);
			this._countdownNode.StateMachine.FindStateById("1").Entering += new Action(GameSounds.PlayCountDown);
			this._countdownNode.StateMachine.FindStateById("go").Entered += new Action(this.OnCountDownFinished);
			this._hits = this._scene.FindById<ProgressBarNode>("hpBar");
			this._pause = this._scene.FindById<ButtonNode>("pauseBtn");
			this._score = this._scene.FindById<TextRendererNode>("score");
			this._coins = this._scene.FindById<TextRendererNode>("coins");
			this._rival = this._scene.FindById("next_rival");
			this._distance = this._rival.FindById<TextRendererNode>("distance");
			this._pause.Clicked += new Action(this.PauseOnClicked);
			// The opening screen is chosen by priority: an unseen tutorial first, then the booster
			// start screen once boosters are unlocked at the profile level. Otherwise the race
			// starts with no boosters.
			if (!this._profile.TutorialSeen)
			{
				this.ShowTutorial();
			}
			else if (this._levelsConfig.IsFeatureUnlocked(LevelsConfig.Feature.Boosters, this._profile.Level))
			{
				this.ShowStartScreen();
			}
			else
			{
				this.StartRace(false, false, false);
			}
		}

		private void ShowTutorial()
		{
			Tutorial tutorial = new Tutorial();
			tutorial.Create(this._menuFactory, this._playStage.Player);
			this._tutorial = tutorial;
		}

		/// <summary>
		/// Sends a state-machine event to the rival node only when the state changes, so that
		/// per-frame calls from Update do not restart its animation. The field defaults to
		/// Distance, the enum's zero value, so a first call with Distance sends nothing.
		/// </summary>
		private void SetRivalState(RivalState state)
		{
			if (this._rivalState != state)
			{
				this._rivalState = state;
				if (state != RivalState.Distance)
				{
					if (state != RivalState.Score)
					{
						return;
					}
					this._rival.StateMachine.SendEvent(new ParamEvent<string>("highScore"));
				}
				else
				{
					this._rival.StateMachine.SendEvent(new ParamEvent<string>("nextRival"));
				}
			}
		}

		private void ShowStartScreen()
		{
			StartScreen startScreen = new StartScreen();
			startScreen.Create(this._menuFactory, this._topPanel, this._profile, this._currenciesConfig);
			startScreen.Close += new Action(this.CloseStartScreen);
			this._startScreen = startScreen;
		}

		/// <summary>
		/// The booster choices are read from the start screen before it is destroyed, because the
		/// reference is cleared straight afterwards.
		/// </summary>
		private void CloseStartScreen()
		{
			this.StartRace(this._startScreen.IsQuickStartEnabled, this._startScreen.IsTimeBoosterEnabled, this._startScreen.IsDoubleScoreEnabled);
			this._startScreen.Destroy();
			this._startScreen = null;
		}

		private void StartRace(bool quickStart, bool timeBooster, bool doubleScore)
		{
			this._playStage.Start(quickStart, timeBooster, doubleScore);
		}

		/// <summary>
		/// Marks the tutorial as seen before starting the race, so that the next Create skips it.
		/// </summary>
		private void CloseTutorialScreen()
		{
			this._profile.TutorialSeen = true;
			this._tutorial.Destroy();
			this._tutorial = null;
			this.StartRace(false, false, false);
		}

		/// <summary>
		/// Runs when the countdown reaches "go". A pending continue is saved here, and the flag is
		/// reset so that later countdowns after a pause do not save again.
		/// </summary>
		private void OnCountDownFinished()
		{
			this._countdown = null;
			if (this._saveRace)
			{
				this._playStage.SaveRace();
				this._saveRace = false;
			}
			this._playStage.Pause(false);
			GameSounds.PlaySounds();
		}

		public void ShowGasStationLabel()
		{
			this._gasStationLabelScreen = new GasStationLabelScreen();
			this._gasStationLabelScreen.Create(this._menuFactory);
			this._gasStationLabelScreen.GasStationLabelClosed += new Action(this.CloseGasStationLabel);
			this._gasStationLabelScreen.BtnGasStationPressed += new Action(this.ShowGasStationPopup);
		}

		/// <summary>
		/// Opening the popup closes the label first. It then banks the race's pending coins,
		/// multiplied by the profile's CoinsLevel. For example, 40 pending coins at level 2 add 80.
		/// CoinsToAdd is then zeroed so that the same coins are not counted again.
		/// </summary>
		private void ShowGasStationPopup()
		{
			if (this._gasStationLabelScreen != null)
			{
				this.CloseGasStationLabel();
			}
			this._gasStationScreen = new GasStationScreen();
			this._gasStationScreen.Create(this._menuFactory, this._topPanel, this._currenciesConfig, this._userInfoHolder, this._gasStationRestoresCount, this._analyticsService);
			this._gasStationScreen.GasStationPopupBtnPressed += new Action<int>(this.OnGasStationPopupBtnPressed);
			this._gasStationScreen.Close += new Action(this.CloseGasStationScreen);
			this._gasStationScreen.BoostersPurchased += new Action<List<Booster.Type>>(this.OnBoostersPurchased);
			this._gasStationScreen.SwitchToState("popup");
			this._profile.AddCoins(this._raceStats.CoinsToAdd * this._profile.CoinsLevel);
			this._raceStats.CoinsToAdd = 0L;
			this._playStage.Pause(true);
			GameSounds.StopSounds();
		}

		/// <summary>
		/// Unhooks both handlers before destroying the label and clears GasStationSpawned, so that
		/// a new label can be shown later.
		/// </summary>
		private void CloseGasStationLabel()
		{
			this._gasStationLabelScreen.BtnGasStationPressed -= new Action(this.ShowGasStationPopup);
			this._gasStationLabelScreen.GasStationLabelClosed -= new Action(this.CloseGasStationLabel);
			this._gasStationLabelScreen.Destroy();
			this._gasStationLabelScreen = null;
			this._raceStats.GasStationSpawned = false;
		}

		private void OnGasStationPopupBtnPressed(int restoreCount)
		{
			this._gasStationRestoresCount = restoreCount;
			this.Pause();
			this._gasStationScreen.SwitchToState("popup");
		}

		/// <summary>
		/// Resumes play and sounds when the gas station screen closes. That is why ClosePause skips
		/// the countdown while this screen is open.
		/// </summary>
		private void CloseGasStationScreen()
		{
			this._gasStationScreen.Destroy();
			this._gasStationScreen.GasStationPopupBtnPressed -= new Action<int>(this.OnGasStationPopupBtnPressed);
			this._gasStationScreen.Close -= new Action(this.CloseGasStationScreen);
			this._gasStationScreen.BoostersPurchased -= new Action<List<Booster.Type>>(this.OnBoostersPurchased);
			this._gasStationScreen.SwitchToState("default");
			this._gasStationScreen = null;
			this.Resume();
			GameSounds.PlaySounds();
		}

		private void OnBoostersPurchased(List<Booster.Type> types)
		{
			this.BoostersPurchased(types);
		}

		private void Pause()
		{
			this._playStage.Pause(true);
			GameSounds.StopMusic();
		}

		private void Resume()
		{
			this._playStage.Pause(false);
			GameSounds.PlayMusic();
		}

		/// <summary>
		/// Does nothing while a sub-panel or the start screen is up, so panels never stack and the
		/// game cannot be paused before the race has begun.
		/// </summary>
		public void ShowPauseScreen()
		{
			if (this._subPanel != null)
			{
				return;
			}
			if (this._startScreen != null)
			{
				return;
			}
			DailyPrizeConfig dailyPrizeConfig = this._configProvider.Get<DailyPrizeConfig>(KnownConfigs.DailyPrize.GetDescription());
			PausePanel pausePanel = new PausePanel(dailyPrizeConfig, this._userInfoHolder, this._levelsConfig, this._challengeSystem);
			pausePanel.Create(this._menuFactory, this._stageContoller, this._topPanel);
			pausePanel.Close += new Action(this.ClosePause);
			pausePanel.Quit += new Action(this.OnQuit);
			this._playStage.Pause(true);
			this.ShowSubPanel(pausePanel);
			GameSounds.FadeOutMusic();
			GameSounds.StopSounds();
		}

		private void PauseOnClicked()
		{
			SoundsCommon.PlayButtonClick();
			this.ShowPauseScreen();
		}

		private void OnQuit()
		{
			this.CloseSubPanel();
			this.TryShowBrag();
		}

		/// <summary>
		/// If resolving or building the popup throws, the exception is swallowed and the flow falls
		/// through to the race summary, so the end-of-race sequence still reaches the summary.
		/// Clicking brag removes the shown rivals from the holder. Closing the popup moves on to
		/// the summary.
		/// </summary>
		private void TryShowBragPopup(GameRival[] rivals)
		{
			try
			{
				BragPopup bragPopup = this._bootstrapper.Resolve<BragPopup>();
				bragPopup.Create(this._menuFactory, this._topPanel, rivals, this._messageConfig);
				bragPopup.BragBtnClicked += delegate
				{
					foreach (GameRival item in rivals)
					{
						this._rivalsHolder.Remove(item);
					}
				};
				bragPopup.Close += delegate
				{
					this.CloseSubPanel();
					this.ShowRaceSummary();
				};
				this.ShowSubPanel(bragPopup);
				return;
			}
			catch (Exception)
			{
			}
			this.ShowRaceSummary();
		}

		private void ShowSubPanel(HudSubPanel panel)
		{
			this._countdown = null;
			this._subPanel = panel;
		}

		private void ShowCountDown()
		{
			this._countdown = this._countdownNode;
			this._countdown.RestartStateMachine();
		}

		/// <summary>
		/// The countdown, not this method, unpauses the race. With a gas station screen open, play
		/// stays paused until that screen closes.
		/// </summary>
		private void ClosePause()
		{
			this.CloseSubPanel();
			if (this._gasStationScreen == null)
			{
				this.ShowCountDown();
			}
			GameSounds.PlayMusic();
		}

		/// <summary>
		/// Last step of every end-of-race path. Quit and UpdateProfile pass their onboarding value
		/// straight to the stage controller.
		/// </summary>
		private void ShowRaceSummary()
		{
			RaceSummaryPanel raceSummaryPanel = new RaceSummaryPanel(this._socialConnector, this._userInfoHolder, this._authorizationHolder, this._rateUsHandler, this._analyticsService);
			raceSummaryPanel.Create(this._menuFactory, this._topPanel, this._levelsConfig, this._currenciesConfig, this._profile, this._shopConfig, this._toastsSystem, this._stageContoller);
			raceSummaryPanel.Quit += new Action<int>(this.OnGameQuit);
			raceSummaryPanel.UpdateProfile += new Action<int>(this.OnUpdateProfile);
			raceSummaryPanel.Update(this._raceStats);
			this.ShowSubPanel(raceSummaryPanel);
			this._challengeSystem.OnSummaryScreenOpened();
		}

		private void OnGameQuit(int onboarding)
		{
			this._stageContoller.Quit(onboarding);
		}

		private void OnUpdateProfile(int onboarding)
		{
			this._stageContoller.UpdateProfile(onboarding);
		}

		/// <summary>
		/// End-of-race branching: once Continue is unlocked, the save popup is offered; otherwise
		/// profiles at or below MaxLives get the loser popup. Every branch eventually reaches
		/// TryShowBrag or the summary.
		/// </summary>
		public void EndRace()
		{
			if (this._levelsConfig.IsFeatureUnlocked(LevelsConfig.Feature.Continue, this._profile.Level))
			{
				SaveRacePopup saveRacePopup = new SaveRacePopup(this._obstaclesManager.Rival, this._obstaclesManager.RivalDistance, this._analyticsService, this._userInfoHolder);
				saveRacePopup.Create(this._challengeSystem, this._menuFactory, this._profile, this._currenciesConfig, this._levelsConfig, this._gameConfig, this._topPanel, this._advertisingManager, this._restoresCount);
				// Save pauses the stage and begins the save. The repair animation finishing then
				// starts the countdown, and Close goes on to bragging.
				saveRacePopup.Save += new Action(this.OnSaveRaceBegin);
				saveRacePopup.RepairAnimationDone += new Action<bool>(this.OnSaveRace);
				saveRacePopup.Close += new Action(this.OnCloseSaveRace);
				this._background.StopDamageAnimation();
				this.ShowSubPanel(saveRacePopup);
			}
			else if (this._profile.Level <= this._currenciesConfig.MaxLives)
			{
				this.TryShowLooserPopup();
			}
			else
			{
				this.TryShowBrag();
			}
		}

		/// <summary>
		/// Falls back to the race summary if the popup cannot be resolved or created. Closing the
		/// popup leads on to bragging.
		/// </summary>
		private void TryShowLooserPopup()
		{
			try
			{
				LooserPopup looserPopup = this._bootstrapper.Resolve<LooserPopup>();
				looserPopup.Create(this._menuFactory, this._topPanel);
				looserPopup.Close += new Action(this.OnCloseLooserPopup);
				this.ShowSubPanel(looserPopup);
				return;
			}
			catch (Exception)
			{
			}
			this.ShowRaceSummary();
		}

		private void OnCloseSaveRace()
		{
			this.CloseSubPanel();
			this.TryShowBrag();
		}

		private void OnCloseLooserPopup()
		{
			this.CloseSubPanel();
			this.TryShowBrag();
		}

		/// <summary>
		/// Brags only about non-bot rivals (BotId 0) whose score is below the profile high score
		/// plus this race's total, highest first. For example, with HighScore 5,000 and TotalScore
		/// 1,200 the limit is 6,200, so a rival at 6,000 is kept and one at 7,000 is dropped.
		/// </summary>
		private void TryShowBrag()
		{
			List<GameRival> rivalsToBrag = this._rivalsHolder.GetRivalsToBrag();
			long score = this._profile.HighScore + this._raceStats.TotalScore;
			GameRival[] array = (from t in rivalsToBrag
			orderby t.Score descending
			where t.BotId == 0 && t.Score < score
			select t).ToArray<GameRival>();
			// Reaching the end of a race marks the tutorial as seen even if it was never closed
			// normally.
			if (!this._profile.TutorialSeen)
			{
				this._profile.TutorialSeen = true;
			}
			if (array != null && array.Length > 0)
			{
				this.TryShowBragPopup(array);
			}
			else
			{
				this.ShowRaceSummary();
			}
		}

		private void OnSaveRaceBegin()
		{
			this._playStage.Pause(true);
			this._playStage.BeginSaveRace();
		}

		/// <summary>
		/// A free continue leaves _restoresCount unchanged. _saveRace defers the actual SaveRace
		/// call until the countdown ends.
		/// </summary>
		private void OnSaveRace(bool free)
		{
			this.CloseSubPanel();
			this.ShowCountDown();
			if (!free)
			{
				this._restoresCount++;
			}
			this._saveRace = true;
		}

		private void CloseSubPanel()
		{
			if (this._subPanel != null)
			{
				this._subPanel.Destroy();
				this._subPanel = null;
			}
		}

		/// <summary>
		/// The gas station screens are closed through their close methods so that their event
		/// handlers are unhooked, not just destroyed.
		/// </summary>
		public void Destroy()
		{
			this._scene.Dispose();
			if (this._startScreen != null)
			{
				this._startScreen.Destroy();
			}
			if (this._subPanel != null)
			{
				this._subPanel.Destroy();
			}
			if (this._countdownNode != null)
			{
				this._countdownNode.Dispose();
			}
			if (this._tutorial != null)
			{
				this._tutorial.Destroy();
			}
			if (this._gasStationLabelScreen != null)
			{
				this.CloseGasStationLabel();
			}
			if (this._gasStationScreen != null)
			{
				this.CloseGasStationScreen();
			}
		}

		public void Update(GameTime time)
		{
			PlayerVehicle player = this._playStage.Player;
			// The bar shows the remaining health fraction. For example, 2 hits out of 5 gives 0.6.
			float value = 1f - (float)player.Hits / (float)player.TotalHits;
			this._hits.Numeric.SetValues(0f, value, 1f);
			float num = this._obstaclesManager.RivalDistance;
			int raceScore = this._raceStats.RaceScore;
			// The points still needed to pass the high score. For example, a HighScore of 10,000
			// and a RaceScore of 9,600 leave 400.
			long num2 = this._profile.HighScore - (long)raceScore;
			// A positive rival distance takes precedence. The high-score countdown appears only
			// within 500 points of a non-zero high score, and only until it is beaten.
			if (num > 0f)
			{
				this.SetRivalState(RivalState.Distance);
				int value2 = (int)num;
				this._distance.EditedLine.Text = value2.ToCommaSeparatedString();
				this._rival.Visible = true;
			}
			else if (num2 < 500L && !this._highScoreReached && this._profile.HighScore > 0L)
			{
				// A negative gap means the high score was just passed, for example a RaceScore of
				// 10,050 gives -50. The toast and challenge then fire once, and the label shows 0.
				// From the next frame on, _highScoreReached hides the label unless a rival is
				// ahead.
				if (num2 < 0L)
				{
					this._toastsSystem.ShowHighScore(raceScore);
					this._challengeSystem.BeatHighscore(raceScore);
					this._highScoreReached = true;
					num2 = 0L;
				}
				this.SetRivalState(RivalState.Score);
				this._distance.EditedLine.Text = num2.ToCommaSeparatedString();
				this._rival.Visible = true;
			}
			else
			{
				this._rival.Visible = false;
			}
			this._coins.EditedLine.Text = this._raceStats.CollectedCoins.ToCommaSeparatedString();
			this._score.EditedLine.Text = this._raceStats.RaceScore.ToCommaSeparatedString();
			this._scene.Update(time);
			if (this._startScreen != null)
			{
				this._startScreen.Update(time);
			}
			if (this._tutorial != null)
			{
				this._tutorial.Update(time);
				if (this._tutorial.IsDone)
				{
					this.CloseTutorialScreen();
				}
			}
			// A sub-panel takes the update in place of the gas station label, and the label also
			// freezes during the countdown.
			if (this._subPanel != null)
			{
				this._subPanel.Update(time);
			}
			else if (this._gasStationLabelScreen != null && this._countdown == null)
			{
				this._gasStationLabelScreen.Update(time);
			}
			if (this._countdown != null)
			{
				this._countdown.Update(time);
			}
			if (this._gasStationScreen != null)
			{
				this._gasStationScreen.Update(time);
			}
		}

		/// <summary>
		/// The start screen or the tutorial replaces the main HUD scene. At most one of the
		/// sub-panel, label or gas station screen is drawn, and the countdown is drawn last so that
		/// it stays on top.
		/// </summary>
		public void Draw(GameTime time, Batcher batcher)
		{
			if (this._startScreen != null)
			{
				this._startScreen.Draw(time, batcher);
			}
			else if (this._tutorial != null)
			{
				this._tutorial.Draw(time, batcher);
			}
			else
			{
				this._scene.Draw(time, batcher);
			}
			if (this._subPanel != null)
			{
				this._subPanel.Draw(time, batcher);
			}
			else if (this._gasStationLabelScreen != null)
			{
				this._gasStationLabelScreen.Draw(time, batcher);
			}
			else if (this._gasStationScreen != null)
			{
				this._gasStationScreen.Draw(time, batcher);
			}
			if (this._countdown != null)
			{
				this._countdown.Draw(time, batcher);
			}
		}

		/// <summary>
		/// Touches go to the first active layer only: the start screen, then the sub-panel, then
		/// the gas station screen when no countdown is running, else the HUD scene. The label
		/// additionally gets every touch while no countdown runs.
		/// </summary>
		public void SendEvent(AbstractTouchEvent touch)
		{
			if (this._tutorial == null || this._pause != null)
			{
				if (this._startScreen != null)
				{
					this._startScreen.SendEvent(touch);
				}
				else if (this._subPanel != null)
				{
					this._subPanel.SendEvent(touch);
				}
				else if (this._gasStationScreen != null && this._countdown == null)
				{
					this._gasStationScreen.SendEvent(touch);
				}
				else
				{
					this._scene.SendEvent(touch);
				}
			}
			if (this._gasStationLabelScreen != null && this._countdown == null)
			{
				this._gasStationLabelScreen.SendEvent(touch);
			}
		}

		/// <summary>
		/// Back on the start screen starts the race with the chosen boosters. A sub-panel decides
		/// for itself, and otherwise the pause screen opens and the key counts as handled.
		/// </summary>
		public bool HandleBackKey()
		{
			if (this._startScreen != null)
			{
				this.CloseStartScreen();
				return true;
			}
			if (this._subPanel != null)
			{
				return this._subPanel.HandleBackKey();
			}
			this.ShowPauseScreen();
			return true;
		}

		/// <summary>
		/// Which text the rival label shows: the distance to the next rival, or the points left to
		/// the high score.
		/// </summary>
		private enum RivalState
		{
			Distance,
			Score
		}
	}
}
