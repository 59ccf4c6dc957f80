/*
 * Runs one race from setup to teardown. Create reads the configs, builds physics, background,
 * player, obstacles, powerups, boosters, HUD and contest tracking, and wires their events. Start
 * applies the chosen starter boosters and sets the flag that lets obstacles, powerups, the
 * milestone and play time advance. Update and Draw then drive the subsystems each frame, sharing
 * one RaceStats object that is pushed to the challenge system on each unpaused update. While a
 * sub-panel such as the pause screen is open, it alone gets updates, drawing, touches and the back
 * key. Destroy releases everything and removes the handlers on the injected services.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Autofac;
using Box2D.XNA;
using BelviRen.Advertising;
using BelviRen.Challenge;
using BelviRen.Common;
using BelviRen.Common.Contests;
using BelviRen.Common.Portable.Play.PhysicsSystem;
using BelviRen.Lobby;
using BelviRen.Lobby.Exchange;
using BelviRen.Lobby.Shop;
using BelviRen.Menu;
using BelviRen.Network;
using BelviRen.Network.Utils;
using BelviRen.Play.Boosters;
using BelviRen.Play.Configs;
using BelviRen.Play.Hud;
using BelviRen.Play.Obstacles;
using BelviRen.Play.PhysicsSystem;
using BelviRen.Play.Powerups;
using BelviRen.Play.Rivals;
using BelviRen.Social;
using BelviRen.Social.Analytics;
using BelviRen.Social.Analytics.Events;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;
using BelviRen.Utils;
using Pulse;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using Vector2 = Pulse.Vector2D;

namespace BelviRen.Play
{
    public class PlayStage
    {
        private readonly Game _game;

        private ISocialConnector _socialConnector;

        private readonly IUserInfoHolder _userInfoHolder;

        private readonly IAnalyticsService _analyticsService;
        private readonly IOperationExecutor _operationExecutor;

        private readonly Bootstrapper _bootstrapper;

        private GameConfig _gameConfig;

        private ContestsConfig _contestsConfig;

        private NodesFactory _nodesFactory;

        private Background _background;

        private MileStone _mileStone;

        private PhysicsSystem.Physics _physics;

        private Camera _camera;

        private PlayerVehicle _playerVehicle;

        private Explosion _playerExplosion;

        private ObstaclesManager _obstaclesManager;

        private BulletManager _bulletManager;

        private PowerupManager _powerupManager;

        private ExplosionManager _explosionManager;

        private ContestsSystem _contestsSystem;

        private readonly ToastsSystem _toastsSystem;

        private HudPanel _hud;

        private Node _blackout;

        /// <summary>
        /// The same instance is handed to the HUD, obstacles, player, powerups, contests and
        /// challenge system; this class writes distance, play time and speed into it.
        /// </summary>
        private RaceStats _raceStats;

        /// <summary>
        /// When set, this panel replaces the HUD and world for update, draw, touch and back-key
        /// handling; ShowPauseScreen sets it together with Pause(true).
        /// </summary>
        private Screen _subPanel;

        /// <summary>
        /// Only stops the world simulation in Update; the HUD, sounds and any sub-panel keep
        /// updating.
        /// </summary>
        private bool _paused;

        /// <summary>
        /// False until Start; before that the player moves, but obstacles, powerups, the milestone
        /// and play time stay idle.
        /// </summary>
        private bool _started;

        private BoosterFactory _boosterFactory;

        private BoostersConfig _boostersConfig;
        private SpawnConfig _spawnConfig;
        private PlayerConfig _playerConfig;
        private EnemiesConfig _enemiesConfig;

        private LevelsConfig _levelsConfig;

        private GameSounds _gameSounds;
        /// <summary>
        /// Wave distance the milestone currently marks, compared with
        /// ObstaclesManager.NextWaveDistance to detect a new wave; starts at 0.
        /// </summary>
        private float _nextWaveDistance;
        private readonly ChallengeSystem _challengeSystem;
        private readonly RivalsHolder _rivalsHolder;
        private MessageConfig _messageConfig;
        private readonly ConfigProvider _configProvider;
        private readonly MenuNodesFactory _menuNodesFactory;
        private readonly IAppSettings _settings;
        private readonly TopPanel _topPanel;
        private IContestsInfoHolder _contestsInfoHolder;

        private readonly IStageController _stageController;

        /// <summary>
        /// Static, so all code in the process shares this one generator.
        /// </summary>
        public static readonly Random Random = new Random();

        public PlayStage(Game game, IStageController stageController, Bootstrapper bootstrapper,
            IUserInfoHolder userInfoHolder, IAnalyticsService analyticsService,
            ConfigProvider configProvider, TopPanel topPanel,
            MenuNodesFactory menuFactory, IAppSettings settings, ToastsSystem toastsSystem,
            ChallengeSystem challengeSystem, RivalsHolder rivalsHolder,
            IContestsInfoHolder contestInfoHolder, IOperationExecutor operationExecutor)
        {
            _game = game;
            _stageController = stageController;
            _bootstrapper = bootstrapper;
            _userInfoHolder = userInfoHolder;
            _analyticsService = analyticsService;
            _configProvider = configProvider;
            _topPanel = topPanel;
            _menuNodesFactory = menuFactory;
            _settings = settings;
            _toastsSystem = toastsSystem;
            _challengeSystem = challengeSystem;
            _rivalsHolder = rivalsHolder;
            _contestsInfoHolder = contestInfoHolder;
            _operationExecutor = operationExecutor;
        }

        public PlayerVehicle Player
        {
            get { return _playerVehicle; }
        }

        public void Create(ISocialConnector socialConnector, NodesFactory nodesFactory, RivalSystem rivalSystem, IVibrateManager vibrateManager, AdvertisingManager advertisingManager)
        {
            var profile = _userInfoHolder.Profile;

            _socialConnector = socialConnector;

            // Stats start with the profile's score bonus, and the challenge system gets the same
            // instance.
            _raceStats = new RaceStats(profile.ScoreBonus);
            _challengeSystem.RaceStats(_raceStats);

            _camera = new Camera(_game);
            _nodesFactory = nodesFactory;
            _gameSounds = new GameSounds();
            _gameSounds.Create(_nodesFactory, _settings);
            GameSounds.PlayMusic();
            GameSounds.PlayEngineStart();
            
            var playerNode = _nodesFactory.CreatePlayerNode();
            // Static scale derived from the player's collision box: a height of 150 gives 150 / 5
            // * 0.01 = 0.3. Because it is static, it affects every later read of
            // Physics.DistanceScale, including MaxSpeed and milestone placement here.
            Physics.DistanceScale = playerNode.FindById("collision").BoundingRect.Size.Height/5f*0.01f;

            _gameConfig = _configProvider.Get<GameConfig>(KnownConfigs.Config.GetDescription());
            _contestsConfig = _configProvider.Get<ContestsConfig>(KnownConfigs.Contests.GetDescription());
            _messageConfig = _configProvider.Get<MessageConfig>(KnownConfigs.Message.GetDescription());
            _boostersConfig = _configProvider.Get<BoostersConfig>(KnownConfigs.Boosters.GetDescription());
            _spawnConfig = _configProvider.Get<SpawnConfig>(KnownConfigs.Spawn.GetDescription());
            _playerConfig = _configProvider.Get<PlayerConfig>(KnownConfigs.Player.GetDescription());
            _enemiesConfig = _configProvider.Get<EnemiesConfig>(KnownConfigs.Enemies.GetDescription());
            var shopConfig = _configProvider.Get<ShopConfig>(KnownConfigs.Shop.GetDescription());
            var currenciesConfig = _configProvider.Get<CurrenciesConfig>(KnownConfigs.Currencies.GetDescription());
            _levelsConfig = _configProvider.Get<LevelsConfig>(KnownConfigs.Levels.GetDescription());

            _physics = new PhysicsSystem.Physics();
            _physics.Create();

            _background = new Background();
            _background.Create(_nodesFactory, _physics);

            _mileStone = new MileStone();
            _mileStone.Create(_nodesFactory);

            _bulletManager = new BulletManager();
            _bulletManager.Create(_nodesFactory, _physics, _camera);

            _playerVehicle = new PlayerVehicle();
            // The player's events drive the explosion handling and the background's reactions to
            // damage and fire.
            _playerVehicle.Explode += PlayerVehicleOnExplode;
            _playerVehicle.DamageTaken += damage => _background.OnDamage();
            _playerVehicle.FireEnabled += enabled => _background.EnableFire(enabled);

            // Removed again in Destroy.
            _contestsInfoHolder.ContestStopping += OnContestStopping;

            // Constructed now but created later, so the HUD can receive it first; the player is
            // likewise passed to the obstacles manager before PlayerVehicle.Create runs.
            _obstaclesManager = new ObstaclesManager();

            // One token identifies this race to the HUD, the challenge system and the start
            // analytics event.
            var raceId = EventTokenGenerator.GenerateEventToken();

            _hud = _bootstrapper.Resolve<HudPanel>();
            _hud.Create(_nodesFactory.CommonContentManager, this, _obstaclesManager, _raceStats, currenciesConfig, _levelsConfig, _gameConfig, shopConfig, advertisingManager, _background, _messageConfig, raceId);
            _hud.BoostersPurchased += OnBoostersPurchased;

            _explosionManager = new ExplosionManager();
            _explosionManager.Create(_nodesFactory, vibrateManager);

            var isDailyMissionAvailable = _levelsConfig.IsFeatureUnlocked(LevelsConfig.Feature.Daily, profile.Level);

            _obstaclesManager.Create(_background, _nodesFactory, _menuNodesFactory, _physics, _gameConfig, _playerVehicle,
                _bulletManager, _explosionManager, _camera, _raceStats, _spawnConfig, _enemiesConfig, profile, rivalSystem,
                _challengeSystem, isDailyMissionAvailable, _playerConfig, _configProvider, _userInfoHolder);

            _obstaclesManager.VehicleExploded += OnVehicleVehicleExploded;

            // Runs after the obstacles manager is created, since the player receives it here.
            _playerVehicle.Create(playerNode, _nodesFactory, _physics, _gameConfig, _playerConfig, profile, _background,
                _bulletManager, _obstaclesManager, _challengeSystem, _raceStats);

            // Centres the car horizontally: Left 0, Right 480 and width 40 give x = 240 - 20 =
            // 220; y starts at 0.
            var x = (_background.Left + _background.Right)*0.5f - _playerVehicle.CollisionSize.X*0.5f;
            _playerVehicle.Position = new Vector2(x, 0);

            // Constructed before the powerup manager, which receives it, but created after it,
            // because BoosterFactory.Create needs the powerup manager.
            _boosterFactory = new BoosterFactory();

            _powerupManager = new PowerupManager();
            _powerupManager.Create(_nodesFactory, _menuNodesFactory, _physics, _boosterFactory, _playerVehicle, _camera,
                _boostersConfig, profile, _toastsSystem, _challengeSystem, _raceStats, _enemiesConfig, _rivalsHolder, 
                _contestsInfoHolder, _contestsConfig);
            _powerupManager.GasStationPowerUpCollected += PowerupManagerOnGasStationPowerUpCollected;

            _boosterFactory.Create(_physics, _nodesFactory, _obstaclesManager, _powerupManager, _boostersConfig, profile, _playerVehicle);

            _blackout = nodesFactory.CreateBlackoutNode();

            _contestsSystem = new ContestsSystem(_operationExecutor, _contestsInfoHolder, _contestsConfig, _raceStats);

            _challengeSystem.StartRace(raceId);

            TrackRaceStart(raceId);
        }

        /// <summary>
        /// Sends the race start event, tagged with the running contest's id or with null when none
        /// runs. Its timestamp is copied into the stats, so the stats and the event share one start
        /// time.
        /// </summary>
        private void TrackRaceStart(string raceId)
        {
            var contestInfo = _contestsInfoHolder.RunningContestInfo;
            long? contestId= null;
            if (contestInfo != null)
                contestId = contestInfo.Id;

            var raceEvent = new RaceStartEvent(raceId, contestId, null);
            _analyticsService.TrackEvent(raceEvent);

            _raceStats.GameStartTs = raceEvent.EventTs;
            _raceStats.LevelStart = _userInfoHolder.Profile.Level;
        }

        /// <summary>
        /// Only sets the flag; Update checks it each frame.
        /// </summary>
        public void Pause(bool paused)
        {
            _paused = paused;
        }

        public void Start(bool quickStart, bool timeBooster, bool doubleScore)
        {
            if (timeBooster)
            {
                // The duration multiplier is set before the starter boosters below are created.
                _boosterFactory.SetBoosterDurationMultiplier(_boostersConfig.StarterBoosters.BoosterDurationMultiplier);
            }

            if (quickStart)
            {
                // The cast relies on the factory returning a NitroBooster for Booster.Type.Nitro.
                // The car's own quick-start distance is used when it has one; otherwise the config
                // value is used.
                var nitroBooster = (NitroBooster) _boosterFactory.Create(Booster.Type.Nitro, _playerVehicle);
                nitroBooster.QuickStartBoosterDistance = _playerVehicle.InitalCarParams.QuickStartDistance ?? _boostersConfig.StarterBoosters.QuickStartDistance;
                _playerVehicle.ApplyBooster(nitroBooster);
            }

            if (doubleScore)
            {
                var x2Booster = (StartDoubleScoreBooster) _boosterFactory.Create(Booster.Type.StartX2, _playerVehicle);
                x2Booster.Prolong(_boostersConfig.StarterBoosters.DoubleScoreDuration);
                _playerVehicle.ApplyBooster(x2Booster);
            }

            _started = true;
        }

        private void OnContestStopping()
        {
            // Acts only while a contest is running and a next contest is known.
            if (_contestsInfoHolder.RunningContestInfo != null)
            {
                var info = _contestsInfoHolder.GetNextContestInfo();
                if (info != null)
                {
                    var timeSpan = DateTimeEx.UnixTimestampToDateTime(info.RunningTime) - DateTime.UtcNow;
                    if (timeSpan.Days < 1)
                    {
                        // Rounds up to whole minutes: 4 min 30 s gives 4 + 1 = 5, and exactly 5
                        // min 0 s gives 5. Only Seconds is checked, so leftover milliseconds alone
                        // do not round up.
                        var roundedMinutes = Convert.ToInt32(Math.Floor(timeSpan.TotalMinutes)) + (timeSpan.Seconds > 0 ? 1 : 0);
                        _toastsSystem.ShowNextContestToast(roundedMinutes.ToString(CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        // Reached when the next contest starts a day or more from now.
                        _toastsSystem.ShowNextContestToastSoon();
                    }
                }
            }
        }

        /// <summary>
        /// A type the player already has is prolonged rather than stacked; if the list repeats a
        /// type, the first entry creates the booster and later ones prolong it.
        /// </summary>
        private void OnBoostersPurchased(List<Booster.Type> types)
        {
            foreach (var type in types)
            {
                var booster = _playerVehicle.FindBooster(type);
                if (booster != null)
                {
                    booster.Prolong();
                }
                else
                {
                    var newBooster = _boosterFactory.Create(type, _playerVehicle);
                    _playerVehicle.ApplyBooster(newBooster);
                }
            }
        }

        private void PowerupManagerOnGasStationPowerUpCollected()
        {
            GameSounds.PlayGasStationPowerUp();
            _hud.ShowGasStationLabel();
        }

        private void PlayerVehicleOnExplode()
        {
            // Stored so that Update can tell when this explosion finishes and then end the race on
            // the HUD.
            _playerExplosion = _explosionManager.Explode(_playerVehicle.Node, Explosion.Size.Player, 0, EnemyVehicle.Type.Rival);
            GameSounds.StopMusic();
            GameSounds.StopBoosterSounds();
        }

        private void OnVehicleVehicleExploded(EnemyVehicle enemyVehicle)
        {
            _powerupManager.OnVehicleExploded(enemyVehicle);
        }

        /// <summary>
        /// Releases any open sub-panel first, then each subsystem, then ends the race in the
        /// challenge and contest systems.
        /// </summary>
        public void Destroy()
        {
            if (_subPanel != null)
            {
                _subPanel.Destroy();
            }

            _gameSounds.Destroy();
            _explosionManager.Destroy();
            _powerupManager.Destroy();
            _obstaclesManager.Destroy();
            _background.Destroy();
            _mileStone.Destroy();
            _physics.Destroy();
            _playerVehicle.Destroy();
            _bulletManager.Destroy();
            _hud.BoostersPurchased -= OnBoostersPurchased;
            _hud.Destroy();

            _blackout.Dispose();

            _challengeSystem.EndRace();

            _contestsSystem.EndRace();

            // The contest holder is injected and not destroyed here, so removing the handler keeps
            // later ContestStopping events from reaching this stage.
            _contestsInfoHolder.ContestStopping -= OnContestStopping;
        }

        public void Update(GameTime time)
        {
            // Read once, so if the player dies during this frame's updates, the remaining
            // alive-only steps still run this frame.
            var isAlive = _playerVehicle.IsAlive;

            if (!_paused)
            {
                if (isAlive)
                {
                    if (!_started)
                    {
                        // Until Start is called, the player's start distance is reset every frame.
                        _playerVehicle.ResetStartDistance();
                    }

                    // Truncated to whole units (123.7 becomes 123), while RealDistance keeps the
                    // fraction.
                    _raceStats.Distance = (int) _playerVehicle.Distance;
                    _raceStats.RealDistance = _playerVehicle.Distance;
                    // Physics steps first, so the player, background and camera below work from
                    // this frame's body positions.
                    _physics.Update(time);
                    _playerVehicle.Update(time);
                    _background.Update(time, _playerVehicle.AnchorPosition.Y*100f);
                    if (_started)
                    {
                        UpdateMileStone();
                        _mileStone.Update(time);
                    }
                    _camera.Update(time, _playerVehicle);

                    if (_started)
                    {
                        _obstaclesManager.Update(time);
                        _powerupManager.Update(time);
                        // Play time grows only after Start, while unpaused and while the player is
                        // alive.
                        _raceStats.PlayTime += time.ElapsedTime.TotalSeconds;
                    }

                    _bulletManager.Update(time);

                    // Current speed converted out of scaled units: a speed of 6 with DistanceScale
                    // 0.3 gives 20.
                    _raceStats.MaxSpeed = _playerVehicle.Speed / PhysicsSystem.Physics.DistanceScale;
                }
                // Explosions keep updating after the player dies, so the player's own explosion
                // can finish.
                _explosionManager.Update(time);

                // Clearing the field makes EndRace run only once per explosion.
                if (_playerExplosion != null && _playerExplosion.IsFinished)
                {
                    _playerExplosion = null;
                    _hud.EndRace();
                }

                _contestsSystem.Update(time);
                // Stats reach the challenge system on every unpaused frame, whether or not the
                // player is alive.
                _challengeSystem.RaceStats(_raceStats);
            }

            // An open sub-panel freezes game sounds, the HUD and the blackout until it closes.
            if (_subPanel != null)
            {
                _subPanel.Update(time);
            }
            else
            {
                _gameSounds.Update(time);
                _hud.Update(time);
                _blackout.Update(time);
            }
        }

        /// <summary>
        /// Moves the milestone only when the obstacles manager reports a wave distance more than 1
        /// unit away from the marked one, so tiny float differences are ignored. It also waits
        /// until the old marker position is at or beyond the frustum's Y + Height edge.
        /// </summary>
        private void UpdateMileStone()
        {
            var dist = _obstaclesManager.NextWaveDistance;
            if (Math.Abs(_nextWaveDistance - dist) > 1) //start pos updated
            {
                var y = _camera.Frustum.Y + _camera.Frustum.Height;
                // With _nextWaveDistance 100, StartDistance 10 and DistanceScale 0.3, the old
                // marker is at -(110) * 100 * 0.3 = -3300.
                var oldDistance = -(_nextWaveDistance + _playerVehicle.StartDistance) * 100 * Physics.DistanceScale;
                if (oldDistance >= y)
                {
                    // The new position uses the positive product: dist 250 gives (250 + 10) * 100
                    // * 0.3 = 7800. The label truncates, so 250.8 shows "250m".
                    var distance = (dist + _playerVehicle.StartDistance) * 100 * Physics.DistanceScale;
                    _nextWaveDistance = dist;
                    var text = string.Format("{0}m", (int) dist);
                    _mileStone.SetDistance(distance, text);
                }
            }
        }

        /// <summary>
        /// Draws the screen-space background first, then the world objects under the camera
        /// transform, then the blackout and HUD in screen space on top; an open sub-panel draws in
        /// place of all of it.
        /// </summary>
        public void Draw(GameTime time, Batcher batcher)
        {
            if (_subPanel != null)
            {
                _subPanel.Draw(time, batcher);
            }
            else
            {
                _background.DrawScreenSpace(time, batcher);

                _camera.Apply(batcher);

                if (_started)
                {
                    _mileStone.Draw(time, batcher, _camera);
                }

                _obstaclesManager.Draw(time, batcher);

                // Skipped once the player is dead.
                if (_playerVehicle.IsAlive)
                {
                    _playerVehicle.Draw(time, batcher);
                }

                _powerupManager.Draw(time, batcher);

                _bulletManager.Draw(time, batcher);

                _explosionManager.Draw(time, batcher);

                _physics.Draw(time, batcher);
                _camera.Restore(batcher);

                _blackout.Draw(time, batcher);
                
                _hud.Draw(time, batcher);
            }
        }

        /// <summary>
        /// While the player's explosion plays, the HUD gets no touches; otherwise the HUD sees each
        /// touch first, and the vehicle handles only touches left unaccepted.
        /// </summary>
        public void SendEvent(Pulse.Events.AbstractTouchEvent touch)
        {
            if (_subPanel != null)
            {
                _subPanel.SendEvent(touch);
            }
            else
            {
                if (_playerExplosion == null)
                {
                    _hud.SendEvent(touch);
                }

                if (!touch.IsAccepted)
                {
                    _playerVehicle.HandleInput(touch);
                }
            }
        }

        /// <summary>
        /// The player respawns here; SaveRace then clears obstacles and bullets and restarts the
        /// music that PlayerVehicleOnExplode stopped.
        /// </summary>
        public void BeginSaveRace()
        {
            _playerVehicle.ReSpawn();
        }

        public void SaveRace()
        {
            _obstaclesManager.KillAllObstacles();
            _bulletManager.Reset();
            GameSounds.PlayMusic();
        }

        public bool HandleBackKey()
        {
            // An open sub-panel handles the back key instead of the HUD.
            if (_subPanel != null)
            {
                return _subPanel.HandleBackKey();
            }
            return _hud.HandleBackKey();
        }

        public void ShowPauseScreen()
        {
            // No second panel opens while one is already open or while a HUD popup is showing.
            if (_subPanel != null || _hud.IsPopupOpened)
            {
                return;
            }

            var dailyPrizeConfig = _configProvider.Get<DailyPrizeConfig>(KnownConfigs.DailyPrize.GetDescription());
            var panel = new PausePanel(dailyPrizeConfig, _userInfoHolder, _levelsConfig, _challengeSystem);
            panel.Create(_menuNodesFactory, _stageController, _topPanel);
            panel.Close += ClosePause;
            panel.Quit += OnQuit;
            // The world pauses and the HUD countdown stops before the panel takes over.
            Pause(true);
            ShowSubPanel(panel);
            GameSounds.FadeOutMusic();
            GameSounds.StopSounds();
        }

        /// <summary>
        /// Three outcomes. With the gas-station tutorial shown, sounds resume but the stage stays
        /// paused. Without it and with no player explosion, the HUD countdown is shown, and
        /// Pause(false) is not called here. After the player exploded, the stage unpauses at once.
        /// Music restarts in every case.
        /// </summary>
        private void ClosePause()
        {
            CloseSubPanel();

            if (_hud.IsGasStationTutorialShown)
            {
                GameSounds.PlaySounds();
            }
            else if (_playerExplosion == null)
            {
                _hud.ShowCountDown();
            }
            else
            {
                Pause(false);
                GameSounds.PlaySounds();
            }

            GameSounds.PlayMusic();
        }

        private void ShowSubPanel(HudSubPanel panel)
        {
            _hud.StopCountDown();
            _subPanel = panel;
        }

        private void CloseSubPanel()
        {
            if (_subPanel != null)
            {
                _subPanel.Destroy();
                _subPanel = null;
            }
        }

        /// <summary>
        /// Closes the panel without unpausing, then calls the HUD's TryShowBrag.
        /// </summary>
        private void OnQuit()
        {
            CloseSubPanel();
            _hud.TryShowBrag();
        }
    }
}
