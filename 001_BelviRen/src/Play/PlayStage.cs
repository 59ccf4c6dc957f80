/*
 * Runs one race. Create builds the physics world, background, player vehicle, obstacle, bullet,
 * powerup and explosion managers and the HUD, and wires their events back into this class. Start
 * applies any starter boosters and lets obstacles, milestones and the play clock advance. Each
 * unpaused frame, Update steps physics and the managers while the player is alive, copies
 * distance, time and speed into the shared RaceStats, and passes them to the challenge system.
 * When the player's explosion finishes, the HUD ends the race; BeginSaveRace and SaveRace continue
 * it, and Destroy tears everything down and ends the challenge race.
 */
using System;
using System.Collections.Generic;
using Pulse;
using Pulse.Audio;
using Pulse.Behaviors;
using Pulse.Components;
using Pulse.Events;
using Pulse.Graphics.Batching;
using Pulse.Input;
using Pulse.Scene;
using BelviRen.Challenge;
using BelviRen.Common;
using BelviRen.Episodes;
using BelviRen.Lobby;
using BelviRen.Lobby.Exchange;
using BelviRen.Lobby.Shop;
using BelviRen.Menu;
using BelviRen.Play.Boosters;
using BelviRen.Play.Configs;
using BelviRen.Play.Hud;
using BelviRen.Play.Interfaces;
using BelviRen.Play.Obstacles;
using BelviRen.Play.Powerups;
using BelviRen.Play.Rivals;
using BelviRen.Social;
using BelviRen.Social.Analytics;
using BelviRen.Social.Services;
using BelviRen.Utils;
using BelviRen.Common.Portable.Social.Analytics;

namespace BelviRen.Play
{
    class PlayStage
    {
        private readonly ISocialConnector _socialConnector;

        private readonly IUserInfoHolder _userInfoHolder;
        private readonly IAuthorizationHolder _authorizationHolder;
        private readonly IRateUsHandler _rateUsHandler;
        private readonly IAnalyticsService _analyticsService;

        private readonly Bootstrapper _bootstrapper;

        private GameConfig _gameConfig;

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

        private HudPanel _hud;

        private RaceStats _raceStats;

        /// <summary>
        /// Set by Pause. While true, Update skips all simulation but still updates sounds and the
        /// HUD.
        /// </summary>
        private bool _paused;

        /// <summary>
        /// False until Start runs. Until then the vehicle's start distance is reset every frame,
        /// and obstacles, powerups, milestones and play time stay frozen.
        /// </summary>
        private bool _started;

        private BoosterFactory _boosterFactory;

        private BoostersConfig _boostersConfig;

        private SpawnConfig _spawnConfig;

        private PlayerConfig _playerConfig;

        private EnemiesConfig _enemiesConfig;

        private LevelsConfig _levelsConfig;

        /// <summary>
        /// A single static generator shared by every PlayStage instance.
        /// </summary>
        public static readonly Random Random = new Random();

        private GameSounds _gameSounds;

        /// <summary>
        /// Wave distance whose milestone is currently placed. It starts at 0 and changes only in
        /// UpdateMileStone.
        /// </summary>
        private float _nextWaveDistance;
        private ChallengeSystem _challengeSystem;

        private MessageConfig _messageConfig;

        internal PlayStage(ISocialConnector socialConnector, Bootstrapper bootstrapper, IUserInfoHolder userInfoHolder, IAuthorizationHolder authorizationHolder, IRateUsHandler rateUsHandler, IAnalyticsService analyticsService)
        {
            _socialConnector = socialConnector;
            _bootstrapper = bootstrapper;
            _userInfoHolder = userInfoHolder;
            _authorizationHolder = authorizationHolder;
            _rateUsHandler = rateUsHandler;
            _analyticsService = analyticsService;
        }

        public PlayerVehicle Player
        {
            get { return _playerVehicle; }
        }

        public void Pause(bool paused)
        {
            _paused = paused;
        }

        /// <summary>
        /// Must follow Create, since it uses the booster factory, configs and vehicle built there.
        /// timeBooster sets the duration multiplier before the two starter boosters below are
        /// created. The casts assume the factory returns NitroBooster for Nitro and
        /// StartDoubleScoreBooster for StartX2.
        /// </summary>
        public void Start(bool quickStart, bool timeBooster, bool doubleScore)
        {
            if (timeBooster)
            {
                _boosterFactory.SetBoosterDurationMultiplier(_boostersConfig.StarterBoosters.BoosterDurationMultiplier);
            }

            if (quickStart)
            {
                var nitroBooster = (NitroBooster)_boosterFactory.Create(Booster.Type.Nitro, _playerVehicle);

                nitroBooster.QuickStartBoosterDistance = _boostersConfig.StarterBoosters.QuickStartDistance;

                _playerVehicle.ApplyBooster(nitroBooster);
            }

            if (doubleScore)
            {
                var doubleScoreBooster = (StartDoubleScoreBooster)_boosterFactory.Create(Booster.Type.StartX2, _playerVehicle);
                doubleScoreBooster.Prolong(_boostersConfig.StarterBoosters.DoubleScoreDuration);

                _playerVehicle.ApplyBooster(doubleScoreBooster);
            }

            // Set last, so the next Update starts counting play time and advancing obstacles and
            // powerups.
            _started = true;
        }

        public void Create(
            Game game,
            IStageController stageController,
            Profile profile,
            CurrenciesConfig currenciesConfig,
            NodesFactory nodesFactory,
            MenuNodesFactory menuFactory,
            TopPanel topPanel,
            ConfigProvider configProvider,
            Play.Rivals.RivalSystem rivalSystem,
            ShopConfig shopConfig,
            ToastsSystem toastsSystem,
            IAppSettings settings,
            ChallengeSystem challengeSystem,
            IVibrateManager vibrateManager,
            Advertising.AdvertisingManager advertisingManager,
            RivalsHolder rivalsHolder,
            ISilentCrashTracker silentCrashTracker
            )
        {
            // RaceStats is built from the profile's score bonus and given to the challenge system
            // first, so the HUD, obstacle manager, vehicle and powerup manager all receive this
            // same instance.
            _challengeSystem = challengeSystem;
            _raceStats = new RaceStats(profile.ScoreBonus);
            _challengeSystem.RaceStats(_raceStats);

            _camera = new Camera(game);

            _nodesFactory = nodesFactory;

            _gameSounds = new GameSounds();
            _gameSounds.Create(_nodesFactory, settings);
            GameSounds.PlayMusic();
            GameSounds.PlayEngineStart();

            Node rootPlayerNode = _nodesFactory.CreatePlayerNode();

            // Static scale shared by all physics code, taken from the height of the player's
            // collision rectangle: a height of 250 gives 250 / 5 * 0.01 = 0.5. It is set before
            // the physics world and the other components are created.
            PhysicsSystem.Physics.DistanceScale = rootPlayerNode.FindById("collision").BoundingRect.Size.Height/5*0.01f;

            _gameConfig = configProvider.Get<GameConfig>(KnownConfigs.Config.GetDescription());
            _messageConfig = configProvider.Get<MessageConfig>(KnownConfigs.Message.GetDescription());
            _boostersConfig = configProvider.Get<BoostersConfig>(KnownConfigs.Boosters.GetDescription());
            _spawnConfig = configProvider.Get<SpawnConfig>(KnownConfigs.Spawn.GetDescription());
            _playerConfig = configProvider.Get<PlayerConfig>(KnownConfigs.Player.GetDescription());
            _enemiesConfig = configProvider.Get<EnemiesConfig>(KnownConfigs.Enemies.GetDescription());
            _levelsConfig = configProvider.Get<LevelsConfig>(KnownConfigs.Levels.GetDescription());

            _physics = new PhysicsSystem.Physics();
            _physics.Create();

            _background = new Background();
            _background.Create(_nodesFactory, _physics);

            _mileStone = new MileStone();
            _mileStone.Create(_nodesFactory);

            _bulletManager = new BulletManager();
            _bulletManager.Create(_nodesFactory, _physics, _camera);

            _playerVehicle = new PlayerVehicle();
            _playerVehicle.Explode += PlayerVehicleOnExplode;
            _playerVehicle.DamageTaken += damage =>
            {
                _background.OnDamage();
            };
            _playerVehicle.FireEnabled += enabled => _background.EnableFire(enabled);

            // Constructed here but created only after the HUD, because the HUD's Create takes this
            // instance. The player vehicle is likewise created after the obstacle manager it
            // receives, and the booster factory after the powerup manager.
            _obstaclesManager = new ObstaclesManager();

            _hud = new HudPanel(_socialConnector, _bootstrapper, _userInfoHolder, _authorizationHolder, _rateUsHandler, configProvider, _analyticsService, silentCrashTracker);
            _hud.Create(game, _nodesFactory.CommonContentManager, this, menuFactory, stageController, _obstaclesManager, _raceStats, profile, currenciesConfig, topPanel, _levelsConfig, _gameConfig, shopConfig, toastsSystem, _challengeSystem, advertisingManager, _background, _messageConfig, rivalsHolder);
            _hud.BoostersPurchased += OnBoostersPurchased;

            _explosionManager = new ExplosionManager();
            _explosionManager.Create(_nodesFactory, vibrateManager);

            bool dailyFeatureUnlocked = _levelsConfig.IsFeatureUnlocked(LevelsConfig.Feature.Daily, profile.Level);

            _obstaclesManager.Create(_background,_nodesFactory, menuFactory, _physics, _gameConfig, _playerVehicle, _bulletManager, _explosionManager, _camera, _raceStats, _spawnConfig, _enemiesConfig, profile, rivalSystem, challengeSystem, dailyFeatureUnlocked, _playerConfig, configProvider, _userInfoHolder);
            _obstaclesManager.VehicleExploded += OnVehicleVehicleExploded;
            _playerVehicle.Create(rootPlayerNode, _nodesFactory, _physics, _gameConfig, _playerConfig, profile, _background, _bulletManager, _obstaclesManager, challengeSystem, _raceStats);

            // Centres the vehicle between the background edges. With Left 0, Right 480 and a
            // collision width of 80, x = (0 + 480 - 80) * 0.5 = 200, which is the midpoint 240
            // minus half the width.
            float x = (_background.Left + _background.Right - _playerVehicle.CollisionSize.X) * 0.5f;
            _playerVehicle.Position = new Vector2D(x, 0);

            _boosterFactory = new BoosterFactory();

            _powerupManager = new PowerupManager();
            _powerupManager.Create(_nodesFactory, menuFactory, _physics, _boosterFactory, _playerVehicle, _camera, _boostersConfig, profile, toastsSystem, challengeSystem, _raceStats, _enemiesConfig, rivalsHolder);
            _powerupManager.GasStationPowerUpCollected += PowerupManagerOnGasStationPowerUpCollected;

            _boosterFactory.Create(_nodesFactory, _obstaclesManager, _powerupManager, _boostersConfig, profile, _playerVehicle);

            // Paired with EndRace in Destroy.
            challengeSystem.StartRace();
        }

        /// <summary>
        /// Each purchased type extends the vehicle's active booster of that type if there is one.
        /// Otherwise a new booster is built by the factory and applied.
        /// </summary>
        private void OnBoostersPurchased(List<Booster.Type> types)
        {
            foreach (var type in types)
            {
                var b = _playerVehicle.FindBooster(type);
                if (b != null)
                {
                    b.Prolong();
                }
                else
                {
                    var booster = _boosterFactory.Create(type, _playerVehicle);
                    _playerVehicle.ApplyBooster(booster);
                }
            }
        }

        private void PowerupManagerOnGasStationPowerUpCollected()
        {
            GameSounds.PlayGasStationPowerUp();
            _hud.ShowGasStationLabel();
        }

        /// <summary>
        /// The explosion is kept so that Update can notice when it finishes and end the race in the
        /// HUD. Music and booster sounds stop at once.
        /// </summary>
        private void PlayerVehicleOnExplode()
        {
            _playerExplosion = _explosionManager.Explode(_playerVehicle.Node, Explosion.Size.Player, 0, EnemyVehicle.Type.Rival);
            GameSounds.StopMusic();
            GameSounds.StopBoosterSounds();
        }

        /// <summary>
        /// Forwards each destroyed enemy to the powerup manager.
        /// </summary>
        private void OnVehicleVehicleExploded(EnemyVehicle enemyVehicle)
        {
            _powerupManager.OnVehicleExploded(enemyVehicle);
        }

        /// <summary>
        /// Unsubscribes from the HUD's purchase event before destroying the HUD, and closes the
        /// challenge race opened in Create.
        /// </summary>
        public void Destroy()
        {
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

            _challengeSystem.EndRace();
        }

        /// <summary>
        /// Sounds and the HUD update every frame, even while paused.
        /// </summary>
        public void Update(GameTime time)
        {
            var alive = _playerVehicle.IsAlive;

            if (!_paused)
            {
                if (alive)
                {
                    if (!_started)
                    {
                        _playerVehicle.ResetStartDistance();
                    }

                    // Truncated to whole units, so 123.9 becomes 123.
                    _raceStats.Distance = (int)_playerVehicle.Distance;

                    _physics.Update(time);
                    _playerVehicle.Update(time);
                    // The background receives the vehicle anchor's Y multiplied by 100.
                    _background.Update(time, _playerVehicle.AnchorPosition.Y * 100);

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

                        _raceStats.PlayTime += time.ElapsedTime.TotalSeconds;
                    }

                    _bulletManager.Update(time);

                    // Speed is divided by the shared DistanceScale, the same factor used to scale
                    // distances into the physics world.
                    _raceStats.MaxSpeed = _playerVehicle.Speed / PhysicsSystem.Physics.DistanceScale;
                }

                // Explosions and the finished-explosion check keep running after the player dies.
                // This lets the death animation complete and trigger EndRace.
                _explosionManager.Update(time);

                if (_playerExplosion != null && _playerExplosion.IsFinished)
                {
                    _hud.EndRace();

                    // Cleared so that EndRace is called only once per explosion.
                    _playerExplosion = null;
                }

                // Stats reach the challenge system on every unpaused frame, whether the player is
                // alive or not.
                _challengeSystem.RaceStats(_raceStats);
            }

            _gameSounds.Update(time);
            _hud.Update(time);
        }

        /// <summary>
        /// Moves the milestone marker to the obstacle manager's next wave. It does so only when
        /// that distance differs from the stored one by more than 1 and the current marker has
        /// reached or passed the bottom of the camera frustum. Positions are the wave distance plus
        /// the vehicle's start distance, times 100 and DistanceScale: with scale 0.5, start 20 and
        /// a stored wave of 100, y = -(120) * 100 * 0.5 = -6000.
        /// </summary>
        private void UpdateMileStone()
        {
            var nextWaveDistance = _obstaclesManager.NextWaveDistance;

            if (Math.Abs(_nextWaveDistance - nextWaveDistance) > 1f)
            {
                var bottom = _camera.Frustum.Y + _camera.Frustum.Height;

                var y = -(_nextWaveDistance + _playerVehicle.StartDistance) * 100 * PhysicsSystem.Physics.DistanceScale;

                if (y >= bottom)
                {
                    var position = (nextWaveDistance + _playerVehicle.StartDistance) * 100 * PhysicsSystem.Physics.DistanceScale;

                    _nextWaveDistance = nextWaveDistance;

                    // The label truncates the distance, so 249.7 becomes "249m".
                    var label = string.Format("{0}m", (int)nextWaveDistance);

                    _mileStone.SetDistance(position, label);
                }
            }
        }

        /// <summary>
        /// The background is drawn in screen space before the camera transform. World objects are
        /// drawn between Apply and Restore, and the HUD after Restore. The milestone is drawn only
        /// once the race has started, and the vehicle only while it is alive.
        /// </summary>
        public void Draw(GameTime time, Batcher batcher)
        {
            _background.DrawScreenSpace(time, batcher);

            _camera.Apply(batcher);

            if (_started)
            {
                _mileStone.Draw(time, batcher, _camera);
            }
            _obstaclesManager.Draw(time, batcher);

            if (_playerVehicle.IsAlive)
            {
                _playerVehicle.Draw(time, batcher);
            }

            _powerupManager.Draw(time, batcher);

            _bulletManager.Draw(time, batcher);

            _explosionManager.Draw(time, batcher);
            _physics.Draw(time, batcher);
            _camera.Restore(batcher);

            _hud.Draw(time, batcher);
        }

        /// <summary>
        /// The HUD sees each touch first; only touches it leaves unaccepted reach the vehicle's
        /// controls.
        /// </summary>
        public void SendEvent(AbstractTouchEvent touch)
        {
            _hud.SendEvent(touch);

            if (!touch.IsAccepted)
            {
                _playerVehicle.HandleInput(touch);
            }
        }

        /// <summary>
        /// First step of continuing after death: it respawns the vehicle. SaveRace then clears
        /// obstacles and bullets and restarts the music that stopped when the player exploded.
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

        public void ShowPauseScreen()
        {
            _hud.ShowPauseScreen();
        }

        public bool HandleBackKey()
        {
            return _hud.HandleBackKey();
        }
    }
}
