/*
 * Shows the end-of-race summary: it counts up the race's distance, kill score, bonus, coins and
 * total score, then fills the level progress bar with the score earned and handles any level-up.
 * Create stores the configs and profile and builds the node, Update(RaceStats) credits coins and
 * starts the counters, and the per-frame Update(GameTime) drives the counters, then a one-second
 * experience fill, then a level-up popup or an upgrade-car popup. Controls stay disabled and the
 * back key blocked until the fill finishes or the level-up popup closes. Touches and drawing go to
 * whichever popup is open, and leaving raises Quit with the onboarding step chosen on level-up.
 */
using System;
using Pulse;
using Pulse.Actions;
using Pulse.Events;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Lobby;
using BelviRen.Lobby.Exchange;
using BelviRen.Lobby.Shop;
using BelviRen.Menu;
using BelviRen.Play.Hud.Popups;
using BelviRen.Social;
using BelviRen.Social.Analytics;
using BelviRen.Social.Analytics.Events;
using BelviRen.Social.Network.Api.Common.Dto;
using BelviRen.Social.Services;
using BelviRen.Utils;

namespace BelviRen.Play.Hud
{
    internal class RaceSummaryPanel : HudSubPanel
    {
        private readonly ISocialConnector _socialConnector;
        private readonly IUserInfoHolder _userInfoHolder;
        private readonly IAuthorizationHolder _authorizationHolder;
        private readonly IRateUsHandler _rateUsHandler;
        private ButtonNode _ok;
        private ScreenAlignmentNode _buttonAnimation;
        private ButtonNode _connectBtn;
        private TextRendererNode _distance;
        private TextRendererNode _killScore;
        private TextRendererNode _bonus;
        private TextRendererNode _coins;
        private TextRendererNode _totalScore;
        private RaceStats _raceStats;
        private TextRendererNode _level;
        private ProgressBarNode _levelProgress;
        private Profile _profile;
        /// <summary>
        /// Made once per panel, so every double-coins shop event from this summary carries the same
        /// token.
        /// </summary>
        private readonly string _shopId;
        /// <summary>
        /// High score as it stood before this race; OnAnimationsDone sets it before the record may
        /// be replaced, and HandleUpdateCarPopup compares against it.
        /// </summary>
        private long _lastScore;
        /// <summary>
        /// Fraction from 0 to 1 of the experience fill, advanced by elapsed seconds, so the fill
        /// lasts one second.
        /// </summary>
        private float _levelProgressAnimation;
        private float _levelUpDelay;
        private LevelsConfig _levelsConfig;
        /// <summary>
        /// Makes OnAnimationsDone run once, on the first frame all five counters have finished.
        /// </summary>
        private bool _animationsDone;
        private Node _highScore;
        private AbstractAction _highscoreAnimation;
        private LevelsConfig.Level _levelConfig;
        private readonly IAnalyticsService _analyticsService;
        /// <summary>
        /// True while the progress bar fills from _animateExperienceFrom to _animateExperienceTo.
        /// </summary>
        private bool _animateExperience;
        private int _animateExperienceFrom;
        private int _animateExperienceTo;
        private LevelUpPopup _levelUpPopup;
        private UpgradeCarPopup _upgradeCarPopup;
        private CurrenciesConfig _currenciesConfig;
        private ButtonNode _doubleCoins;
        private ShopConfig _shopConfig;
        /// <summary>
        /// Onboarding step handed to Quit and UpdateProfile; it stays 0 unless a level-up sets it.
        /// </summary>
        private int _onboarding;
        private ToastsSystem _toastsSystem;
        private readonly TextAnimator _distanceAnimator = new TextAnimator();
        private readonly TextAnimator _killScoreAnimator = new TextAnimator();
        private readonly TextAnimator _bonusAnimator = new TextAnimator();
        private readonly TextAnimator _coinsAnimator = new TextAnimator();
        private readonly TextAnimator _totalScoreAnimator = new TextAnimator();
        private Node _doubleCoinsNode;
        /// <summary>
        /// The panel's own buttons get touches only while this is true; StartAnimation clears it
        /// until the fill or the level-up popup ends.
        /// </summary>
        private bool _controlsEnabled = true;
        private IStageController _stageController;

        internal RaceSummaryPanel(ISocialConnector socialConnector, IUserInfoHolder userInfoHolder, IAuthorizationHolder authorizationHolder, IRateUsHandler rateUsHandler, IAnalyticsService analyticsService)
        {
            _socialConnector = socialConnector;
            _userInfoHolder = userInfoHolder;
            _authorizationHolder = authorizationHolder;
            _rateUsHandler = rateUsHandler;
            _analyticsService = analyticsService;
            _shopId = ClientEventsSender.GenerateEventToken();
        }

        /// <summary>
        /// Both events start with empty handlers, so raising them with no subscribers does not
        /// throw.
        /// </summary>
        public event Action<int> Quit = param0 => { };
        public event Action<int> UpdateProfile = param0 => { };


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
            // Keeps the connect button's state in step with social mode; DeinitializeControls
            // detaches it.
            _authorizationHolder.AuthorizationChanged += OnAuthorizationChanged;
            _connectBtn = node.FindById<ButtonNode>("connectBtn");
            // The connect button is optional in the node tree, so every use of it checks for null.
            if(_connectBtn != null)
            {
                _connectBtn.Clicked += OnConnectClicked;
            }
            UpdateConnectBtnState();
            _distance = node.FindById<TextRendererNode>("distance");
            _killScore = node.FindById<TextRendererNode>("killScore");
            _bonus = node.FindById<TextRendererNode>("bonus");
            _coins = node.FindById<TextRendererNode>("coinsCollected");
            _highScore = node.FindById("highScore");
            // Resets the record display; OnAnimationsDone moves it to the highScore state on a new
            // record.
            _highScore.StateMachine.SendEvent(new ParamEvent<string>("default"));
            // The total-score label sits inside the high-score node, not directly under the panel.
            _totalScore = _highScore.FindById<TextRendererNode>("score");
            _level = node.FindById<TextRendererNode>("level");
            _levelProgress = node.FindById<ProgressBarNode>("levelProgress");
            _doubleCoinsNode = node.FindById("BtnDoble_coin");
            _doubleCoins = _doubleCoinsNode.FindById<ButtonNode>("withBtn");
            _doubleCoins.Clicked += OnBuyDoubleCoins;

            // Race audio is stopped before lobby music starts, so the two do not overlap.
            GameSounds.StopMusic();
            GameSounds.StopSounds();
            SoundsCommon.PlayLobbyMusic();
        }

        private void OnBuyDoubleCoins()
        {
            SoundsCommon.PlayButtonClick();
            var panel = new DoubleCoinsPopup();
            panel.Create(_menuNodesFactory, _profile, _shopConfig);
            panel.Buy += OnDoubleCoins;
            ShowPopup(panel);
        }

        private void OnDoubleCoins()
        {
            // Keeps the original amount so the profile gains only the extra half: with 40 coins
            // collected the label counts from 40 to 80 and the profile gets 40 more.
            var tempCoins = _raceStats.CollectedCoins;
            _raceStats.CollectedCoins *= 2;
            _profile.AddCoins(tempCoins);
			
            _analyticsService.TrackEvent(new ShopEvent(_userInfoHolder, _shopId, ShopCategory.Race, "Coins", 1, Currency.Gems));
			
            _coinsAnimator.Animate(_coins, tempCoins,_raceStats.CollectedCoins);
            // Switches the double-coins node to its button-less state once the purchase is made.
            _doubleCoinsNode.StateMachine.SendEvent(new ParamEvent<string>("withautBtnanim"));
        }

        private bool IsSocialMode
        {
            get { return _userInfoHolder.IsSocialMode; }
        }

        private void UpdateConnectBtnState()
        {
            if(_connectBtn != null)
            {
                // Social mode shows the "up1" state, otherwise "up", matching the share-or-connect
                // choice in OnConnectClicked.
                _connectBtn.StateMachine.SendEvent(new ParamEvent<string>(IsSocialMode ? "up1" : "up"));
            }
        }

        private void OnAuthorizationChanged()
        {
            UpdateConnectBtnState();
        }

        private void StartAnimation()
        {
            // Any coin level above 1 doubles CoinsToAdd and hides the double-coins offer, while
            // the coins label multiplies by the level itself: 30 coins at level 3 count up to 90.
            if(_profile.CoinsLevel > 1)
            {
                _doubleCoinsNode.StateMachine.SendEvent(new ParamEvent<string>("wthoutBtnDef"));
                _raceStats.CoinsToAdd *= 2;
            }
            _distanceAnimator.Animate(_distance, 0, _raceStats.Distance);
            _killScoreAnimator.Animate(_killScore, 0, _raceStats.KillScore);
            _bonusAnimator.Animate(_bonus, 0, _raceStats.Bonus);
            _coinsAnimator.Animate(_coins, 0, _raceStats.CollectedCoins * _profile.CoinsLevel);

            var score = _raceStats.TotalScore;
            _totalScoreAnimator.Animate(_totalScore, 0, score);
            _level.EditedLine.Text = _profile.Level.ToCommaSeparatedString();
            // Level is 1-based and assumed to be at least 1; levels past the config reuse its last
            // entry, so level 12 with 10 entries uses entry 9.
            var index = _profile.Level - 1;
            _levelConfig = index < _levelsConfig.Levels.Length ? _levelsConfig.Levels[index] : _levelsConfig.Levels[_levelsConfig.Levels.Length - 1];
            _levelProgress.Numeric.SetValues(0, _profile.Experience, _levelConfig.Points);
            // Controls stay off until the experience fill or the level-up popup finishes.
            EnableControls(false);
            // Coins are credited right away, before the counters finish, so leaving early still
            // keeps them.
            _profile.AddCoins(_raceStats.CoinsToAdd);
        }

        private void OnOk()
        {
            SoundsCommon.PlayButtonClick();
            QuitImpl();
        }

        public void CloseSummary()
        {
            OnOk();
        }

        private void QuitImpl()
        {
            SoundsCommon.StopProgress();
            // Reports the onboarding step set on level-up, or 0 when there was none.
            Quit(_onboarding);
        }

        private async void OnConnectClicked()
        {
            SoundsCommon.PlayButtonClick();
            // Social mode shares this race's total score; otherwise the connect flow starts.
            if(IsSocialMode)
            {
                await _socialConnector.ShareScore(_raceStats.TotalScore);
            }
            else
            {
                await _socialConnector.Connect();
            }
        }

        protected override void DeinitializeControls(Node node)
        {
            _ok.Clicked -= OnOk;
            if(_connectBtn != null)
            {
                _connectBtn.Clicked -= OnConnectClicked;
            }
            _authorizationHolder.AuthorizationChanged -= OnAuthorizationChanged;
            _doubleCoins.Clicked -= OnBuyDoubleCoins;
        }

        public void Create(MenuNodesFactory menuNodesFactory, TopPanel topPanel, LevelsConfig levelsConfig, CurrenciesConfig currenciesConfig, Profile profile, ShopConfig shopConfig, ToastsSystem toastsSystem, IStageController stageController)
        {
            _menuNodesFactory = menuNodesFactory;
            _topPanel = topPanel;
            _levelsConfig = levelsConfig;
            _currenciesConfig = currenciesConfig;
            _profile = profile;
            _shopConfig = shopConfig;
            _toastsSystem = toastsSystem;
            _stageController = stageController;

            // Blocked until the experience fill or the level-up popup completes, where
            // Update(GameTime) clears it.
            _isBackKeyBlocked = true;
            Create(menuNodesFactory, topPanel);
        }

        public void Update(RaceStats stats)
        {
            // Must come after Create, since StartAnimation reads the profile and level configs
            // stored there.
            _raceStats = stats;
            StartAnimation();
        }

        private async void ShowRateUs()
        {
            await _rateUsHandler.DoRateUsIfNeeded();
        }
		
        private async void ShowBeSocial()
        {
            await _socialConnector.BeSocial();
        }
		
        public override void Update(GameTime time)
        {
            // While the level-up popup is open it gets the whole frame; the counters, the fill and
            // the car popup wait.
            if(_levelUpPopup != null)
            {
                _levelUpPopup.Update(time);
                if (_levelUpPopup.IsDone)
                {
                    // By now the profile holds the new level with zero experience, so the label
                    // and bar are reloaded against the new level's Points.
                    _level.EditedLine.Text = _profile.Level.ToCommaSeparatedString();
                    var index = _profile.Level - 1;
                    _levelConfig = index < _levelsConfig.Levels.Length ? _levelsConfig.Levels[index] : _levelsConfig.Levels[_levelsConfig.Levels.Length - 1];
                    _levelProgress.Numeric.SetValues(0, _profile.Experience, _levelConfig.Points);
                    _levelUpPopup.Destroy();
                    _levelUpPopup = null;
                    // Index 4 is level 5, where the be-social prompt is shown in addition to the
                    // rate-us check.
                    if (index == 4)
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
            if(_upgradeCarPopup != null)
            {
                _upgradeCarPopup.Update(time);
            }
            _distanceAnimator.Update(time);
            _killScoreAnimator.Update(time);
            _bonusAnimator.Update(time);
            _coinsAnimator.Update(time);
            _totalScoreAnimator.Update(time);
            // The fill waits until all five counters have finished.
            var allAnimationsDone = _distanceAnimator.IsFinished && _killScoreAnimator.IsFinished && _bonusAnimator.IsFinished && _coinsAnimator.IsFinished && _totalScoreAnimator.IsFinished;
            if(allAnimationsDone)
            {
                if(!_animationsDone)
                {
                    OnAnimationsDone();
                    _animationsDone = true;
                }
                if(_animateExperience)
                {
                    // Time in seconds drives the fill directly, so frame rate changes only its
                    // smoothness, not its one-second length.
                    _levelProgressAnimation += (float)time.ElapsedTime.TotalSeconds;
                    if(_levelProgressAnimation >= 1)
                    {
                        _levelProgressAnimation = 1;
                        // The target is clamped to Points in ProcessLevelUp, so reaching it means
                        // the bar is full; experience past Points is dropped because Experience
                        // restarts at 0.
                        if(_animateExperienceTo >= _levelConfig.Points)
                        {
                            _profile.Level++;
                            _profile.Experience = 0;
                            // The level's tutorial step is the default onboarding; a vehicle
                            // unlocking at the new level overrides it with 6.
                            _onboarding = _levelConfig.Tutorial;
                            for(int i = 0; i < _shopConfig.Vehicles.Length; i++)
                            {
                                var vehicle = _shopConfig.Vehicles[i];
                                if(vehicle.Level == _profile.Level)
                                {
                                    _onboarding = 6;
                                    break;
                                }
                            }
                            var unlockedFeature = _levelsConfig.GetUnlockedFeature(_profile.Level);
                            var panel = new LevelUpPopup();
                            // UpdateProfile is passed in so the popup raises it, not this branch.
                            panel.Create(_menuNodesFactory, _topPanel, _currenciesConfig, _profile, _levelConfig, unlockedFeature, _toastsSystem, UpdateProfile, _onboarding);
                            _levelUpPopup = panel;
                        }
                        else
                        {
                            // No level-up: the profile keeps the filled amount and the panel hands
                            // control back at once.
                            _profile.Experience = _animateExperienceTo;
                            UpdateProfile(_onboarding);
                            EnableControls(true);
                            _isBackKeyBlocked = false;
                        }
                        SoundsCommon.StopProgress();
                        _animateExperience = false;
                        // Runs after both branches; after a level-up Experience is 0, so no
                        // upgrade offer appears then.
                        HandleUpdateCarPopup();
                    }
                    // Also runs on the final frame, leaving the bar at its target; filling from
                    // 300 to 800 at 0.5 shows 550.
                    var value = _animateExperienceFrom + (_animateExperienceTo - _animateExperienceFrom) * _levelProgressAnimation;
                    _levelProgress.Numeric.SetValues(0, value, _levelConfig.Points);
                }
            }
            base.Update(time);
        }

        private void HandleUpdateCarPopup()
        {
            var now = DateTime.UtcNow;
            var diff = now - _profile.LastCarUpgradeShown;
            // && binds tighter than ||, so this passes for a first offer past level 3, for level 5
            // or more with a score above the previous best, or three days after the last offer.
            if(!_profile.UpgradePopupShown && _profile.Level > 3 || (_profile.Level >= 5 && _raceStats.TotalScore > _lastScore) || diff.TotalDays >= 3)
            {
                var allScore = _profile.Experience + _raceStats.TotalScore;
                // From here on _lastScore is the current best, so only a later race that beats it
                // passes the score test.
                _lastScore = _profile.HighScore;
				
                var index = _profile.Level - 1;
                // Same lookup as StartAnimation, with the last entry reused past the end of the
                // config.
                var levelConfig = index < _levelsConfig.Levels.Length ? _levelsConfig.Levels[index] : _levelsConfig.Levels[_levelsConfig.Levels.Length - 1];

                // The offer needs a total still short of the level's Points and some experience
                // already held.
                if(allScore < levelConfig.Points && _profile.Experience > 0)
                {
                    ShowUpgradeCarPopup();
                    _profile.LastCarUpgradeShown = DateTime.UtcNow;
                    _profile.UpgradePopupShown = true;
                }
            }
        }

        private void ShowUpgradeCarPopup()
        {
            _upgradeCarPopup = new UpgradeCarPopup();
            _upgradeCarPopup.Create(_menuNodesFactory, _topPanel);
            _upgradeCarPopup.Upgrade += UpgradeCarPressed;
            _upgradeCarPopup.Close += CloseUpgradeCarPopup;
        }

        private void UpgradeCarPressed()
        {
            // Opens the shop and leaves the summary in one step, raising Quit after the popup is
            // gone.
            CloseUpgradeCarPopup();
            _stageController.OpenShop();
            QuitImpl();
        }

        private void CloseUpgradeCarPopup()
        {
            // Only the Close handler is detached here before the popup is destroyed.
            _upgradeCarPopup.Close -= CloseUpgradeCarPopup;
            _upgradeCarPopup.Destroy();
            _upgradeCarPopup = null;
        }

        public override void Draw(GameTime time, Batcher batcher)
        {
            // Popups draw after the panel so they appear on top of it.
            base.Draw(time, batcher);
            if(_levelUpPopup != null)
            {
                _levelUpPopup.Draw(time, batcher);
            }
            if(_upgradeCarPopup != null)
            {
                _upgradeCarPopup.Draw(time, batcher);
            }
        }

        private void OnAnimationsDone()
        {
            var score = _raceStats.TotalScore;
            // Keeps the old best before it may be replaced, for HandleUpdateCarPopup.
            _lastScore = _profile.HighScore;
            if(_profile.HighScore < score)
            {
                // A new record stores the selected vehicle's id, shield level and machine gun
                // level in VehicleWon and plays the high-score state.
                var newVehicle = new Vehicle();
                var selectedVehicle = _profile.SelectedVehicle;
                var vehicleParams = _profile.VehiclesParams[selectedVehicle];
                _profile.HighScore = score;
                newVehicle.Id = selectedVehicle;
                newVehicle.ShieldLevel = vehicleParams.ShieldLevel;
                newVehicle.MachineGun = vehicleParams.MachineGunLevel;
                _profile.VehicleWon = newVehicle;
                var state = _highScore.StateMachine.FindStateById("highScore");
                _highscoreAnimation = state.EnterAction;
                _highScore.StateMachine.SendEvent(new ParamEvent<string>("highScore"));
                SoundsCommon.PlayHighScore();
            }
            // Runs whether or not a record was set.
            ProcessLevelUp();
        }

        private void ProcessLevelUp()
        {
            _animateExperience = true;
            SoundsCommon.StartProgress();
            _animateExperienceFrom = _profile.Experience;
            // Clamped to the level's Points: with 300 experience, a 900 score and 1000 Points, the
            // target is 1000, not 1200, and a level-up follows.
            _animateExperienceTo = (_profile.Experience + _raceStats.TotalScore);
            if (_animateExperienceTo > _levelConfig.Points)
            {
                _animateExperienceTo = _levelConfig.Points;
            }
            _levelProgressAnimation = 0;
        }

        private void EnableControls(bool enable)
        {
            if(enable)
            {
                // "up" re-enables the OK button and "anim" plays the buttons' entrance, while
                // "dis" and "empty" hide them.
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
            // Open popups take every touch, the level-up popup first; the panel gets touches only
            // with no popup open and controls enabled.
            if(_levelUpPopup != null)
            {
                _levelUpPopup.SendEvent(e);
            }
            else if(_upgradeCarPopup != null)
            {
                _upgradeCarPopup.SendEvent(e);
            }
            else if(_controlsEnabled)
            {
                base.SendEvent(e);
            }
        }

        protected override void FireClose()
        {
            // Closing through the base also stops the progress sound and raises Quit, same as
            // pressing OK.
            base.FireClose();
            QuitImpl();
        }
    }
}
