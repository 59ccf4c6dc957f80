/*
 * Runs enemy traffic and hazards for one race, with one slot per lane in each array. Create stores
 * the scene services and seeds per-type spawn countdowns; Update runs every frame and Draw renders
 * what is held. Each Update advances the distance-based wave and fetches a pending rival. It may
 * drop a missile or barrier into a lane the player has stayed in too long, then spends the
 * distance travelled on per-lane spawn timers in Spawn. Spawn picks a type through countdown
 * counters that UpdateChances ticks after every spawn slot, then builds a vehicle or places a
 * group of barriers or missiles. Explosions go through OnVehicleExploded, which scores, triggers
 * commentary and chains gas-truck blasts into neighbouring lanes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pulse;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using BelviRen.Menu;
using BelviRen.Network.Utils;
using BelviRen.Play.Boosters;
using BelviRen.Play.Configs;
using BelviRen.Play.PhysicsSystem;
using BelviRen.Play.Rivals;
using BelviRen.Utils;
using EnumEx = BelviRen.Network.Utils.EnumEx;
using BelviRen.Common;
using BelviRen.Challenge;
using BelviRen.Social.Services;

namespace BelviRen.Play.Obstacles
{
    public class ObstaclesManager
    {
        /// <summary>
        /// Values 0 to 5 index _chances and _currentChances. GetNextObstacleType returns Count when
        /// no counter has run out; Spawn's default branch then builds a simple enemy. Rival lies
        /// outside both arrays and is picked only by rival distance.
        /// </summary>
        private enum ObstacleType
        {
            Obstacle = 0,
            GasTruck = 1,
            MoneyVan = 2,
            ShootingJeep = 3,
            DailyDrone = 4,
            Tank = 5,
            Count = 6,
            Rival = 7
        }

        /// <summary>
        /// Raised from OnVehicleExploded for every explosion it handles, including the daily
        /// drone's.
        /// </summary>
        public event Action<EnemyVehicle> VehicleExploded;

        /// <summary>
        /// Enemy vehicles indexed by lane. A null slot lets Spawn count that lane's timer down, and
        /// UpdateVehicles clears slots whose vehicle has died.
        /// </summary>
        private readonly EnemyVehicle[] _vehicles = new EnemyVehicle[Background.LinesCount];

        public EnemyVehicle[] Vehicles
        {
            get { return _vehicles; }
        }

        /// <summary>
        /// First row of barriers, one per lane, filled by SpawnObstacles and by the lane-camping
        /// barrier in Update.
        /// </summary>
        private readonly IObstacle[] _obstacles1 = new IObstacle[Background.LinesCount];

        public IObstacle[] Obstacles1
        {
            get { return _obstacles1; }
        }

        /// <summary>
        /// Second barrier row, staggered the opposite way, used only when a level-3 obstacle set is
        /// spawned.
        /// </summary>
        private readonly IObstacle[] _obstacles2 = new IObstacle[Background.LinesCount];

        public IObstacle[] Obstacles2
        {
            get { return _obstacles2; }
        }

        /// <summary>
        /// Rocket groups placed by SpawnMissiles; a new group destroys and replaces whatever
        /// missiles already sit in its lanes.
        /// </summary>
        private readonly IObstacle[] _missiles = new IObstacle[Background.LinesCount];

        public IObstacle[] Missiles
        {
            get { return _missiles; }
        }

        /// <summary>
        /// Lone missiles aimed at one lane, created after bumping an enemy or after staying in a
        /// lane with an enemy in it. They don't count toward the occupied lanes that Spawn
        /// computes.
        /// </summary>
        private readonly IObstacle[] _singleMissiles = new IObstacle[Background.LinesCount];

        public IObstacle[] SingleMissiles {
            get { return _singleMissiles; }
        }

        public float RivalDistance
        {
            // Race-score gap to the pending rival, or -1 when none is pending. Zero or less means
            // the player has reached it, which makes the next spawn slot a rival. Example: rival
            // score 5000 and race score 4800 give 200.
            get
            {
                if (_rival == null) return -1;
                var distance = _rival.Score - _raceStats.RaceScore;
                return distance;
            }
        }

        public float NextWaveDistance
        {
            // Distance at which the wave after the current one starts, with the index clamped to
            // the last entry. Only the first threshold is reduced, by FirstWaveDecrease per
            // FirstWaveLevelStep player levels. Example: Waves[1] = 500, decrease 50, step 5 and
            // level 12 give 500 - 50 * 2 = 400. UpdateWave applies the same formula.
            get
            {
                var wave = _wave + 1;
                if (wave >= _spawnConfig.Waves.Length - 1)
                    wave = _spawnConfig.Waves.Length - 1;
                if (_wave == 0)
                    return _spawnConfig.Waves[wave] - _spawnConfig.FirstWaveDecrease * (int) (_profile.Level / _spawnConfig.FirstWaveLevelStep);
                return _spawnConfig.Waves[wave];
            }
        }

        public GameRival Rival
        {
            get { return _rival; }
        }

        /// <summary>
        /// Scratch list rebuilt on each Spawn call with the lanes that hold barriers or rocket
        /// groups, plus the reserved free lane.
        /// </summary>
        private readonly List<int> _occupiedLines = new List<int>();
        /// <summary>
        /// Distance still to travel, per lane, before that lane may spawn again. It shrinks by the
        /// frame's distance delta only while the lane is free.
        /// </summary>
        private readonly float[] _vehicleSpawnDuration = new float[Background.LinesCount];

        private Background _background;
        private NodesFactory _nodesFactory;
        private PhysicsSystem.Physics _physics;
        /// <summary>
        /// Lane kept clear of new vehicles while obstacles are on the road, so a path stays open.
        /// It is reset to null once no lane holds a barrier or rocket group.
        /// </summary>
        private int? _empty;
        /// <summary>
        /// Set only by SpawnTank; while it is non-null Spawn places nothing.
        /// </summary>
        private EnemyVehicle _boss;
        private DailyDrone _dailyDrone;
        private PlayerConfig.InitialCarParams _initalCarParams;
        private PlayerVehicle _playerVehicle;
        private Camera _camera;
        /// <summary>
        /// Index into SpawnConfig.Waves. It also selects rows in the level tables and the obstacle
        /// spawn distance.
        /// </summary>
        private int _wave;
        /// <summary>
        /// Lane the player was in last frame and the seconds spent in it, used to drop a hazard on
        /// a player who stays in one lane.
        /// </summary>
        private int _playerLine;
        private float _playerLineTime;
        private BulletManager _bulletManager;
        /// <summary>
        /// Distance reading from the previous frame, so Spawn receives only the distance covered
        /// since then.
        /// </summary>
        private float _lastPlayerDistance;
        private ExplosionManager _explosionManager;
        private RaceStats _raceStats;
        private ObstacleType _nextObstacle;
        /// <summary>
        /// Types allowed to spawn while _wave is 0; both UpdateChances and GetNextObstacleType
        /// limit themselves to these.
        /// </summary>
        private readonly ObstacleType[] _firstWaveEnemies = new[]
        {
            ObstacleType.GasTruck, ObstacleType.Obstacle
        };
        private Profile _profile;
        private GameRival _rival;
        private int _enemyParamsLevel;
        private SpawnConfig _spawnConfig;
        private EnemiesConfig _enemiesConfig;
        private RivalSystem _rivalSystem;
        private MenuNodesFactory _menuNodesFactory;
        private bool _dailyDroneAvailable;
        private ChallengeSystem _challengeSystem;
        private ConfigProvider _configProvider;
        private LevelsConfig _levelsConfig;
        private IUserInfoHolder _userInfoHolder;
        /// <summary>
        /// For each type, a two-element range from SpawnConfig from which a countdown length is
        /// rolled; indexed by ObstacleType.
        /// </summary>
        private readonly int[][] _chances = new int[6][];
        /// <summary>
        /// For each type, the spawn slots left before that type is chosen. It counts down in
        /// UpdateChances and is rerolled when GetNextObstacleType picks it.
        /// </summary>
        private readonly int[] _currentChances = new int[6];

        /// <summary>
        /// Kills since the last voice commentary, compared with the randomly rolled count that
        /// triggers the next one.
        /// </summary>
        private int _enemiesKilledSinceLastCommentary;
        private int _enemiesKilledTillNextCommentary;
        private GameConfig.InervalConfig _commentaryInterval;

        public ObstaclesManager()
        {
        }

        /// <summary>
        /// Must run before Update or Draw, since every other member reads the services stored here.
        /// It also subscribes to the player's BumpsEnemy event and sets the shared static
        /// Barrier.Height, which affects every barrier created afterwards.
        /// </summary>
        public void Create(
            Background background,
            NodesFactory nodesFactory,
            MenuNodesFactory menuNodesFactory,
            PhysicsSystem.Physics physics,
            GameConfig gameConfig,
            PlayerVehicle playerVehicle,
            BulletManager bulletManager,
            ExplosionManager explosionManager,
            Camera camera,
            RaceStats raceStats,
            SpawnConfig spawnConfig,
            EnemiesConfig enemiesConfig,
            Profile profile,
            RivalSystem rivalSystem,
            ChallengeSystem challengeSystem,
            bool dailyDroneAvailable,
            PlayerConfig playerConfig,
            ConfigProvider configProvider,
            IUserInfoHolder userInfoHolder
            )
        {
            _background = background;
            _nodesFactory = nodesFactory;
            _menuNodesFactory = menuNodesFactory;
            _physics = physics;
            _playerVehicle = playerVehicle;
            _bulletManager = bulletManager;
            _explosionManager = explosionManager;
            _camera = camera;
            _raceStats = raceStats;
            _spawnConfig = spawnConfig;
            _profile = profile;
            _enemiesConfig = enemiesConfig;
            _rivalSystem = rivalSystem;
            _dailyDroneAvailable = dailyDroneAvailable;
            _challengeSystem = challengeSystem;
            _initalCarParams = playerConfig.Cars[profile.SelectedVehicle];
            _configProvider = configProvider;
            // Levels config fetched here is what Spawn checks before building a tank.
            _levelsConfig = _configProvider.Get<LevelsConfig>(KnownConfigs.Levels.GetDescription());
            _userInfoHolder = userInfoHolder;

            _wave = 0;
            // Falls back to a 6 to 12 kill range when the game config has no commentary interval.
            _commentaryInterval = gameConfig.RudyCommentaryInterval ?? new GameConfig.InervalConfig { LowerBound = 6, UpperBound = 12 };
            _enemiesKilledTillNextCommentary = RandomGenerator.Next(_commentaryInterval.LowerBound, _commentaryInterval.UpperBound);
            // These assignments fill every slot of _chances that InitChances reads; Count and
            // Rival get no range.
            _chances[((int) ObstacleType.Obstacle)] = _spawnConfig.ObstacleProbability;
            _chances[((int)ObstacleType.GasTruck)] = _spawnConfig.GasTruckProbability;
            _chances[((int)ObstacleType.MoneyVan)] = _spawnConfig.ShieldedVanProbability;
            _chances[((int)ObstacleType.ShootingJeep)] = _spawnConfig.ShootingJeepProbability;
            _chances[((int)ObstacleType.DailyDrone)] = _spawnConfig.DailyDroneProbability;
            _chances[((int)ObstacleType.Tank)] = _spawnConfig.TankProbability;
            _nextObstacle = ObstacleType.Count;

            // The enemy parameter tier steps up every 5 profile levels and is clamped to the last
            // configured tier. Level 23 gives tier 4, or tier 2 if only three tiers exist.
            _enemyParamsLevel = _profile.Level / 5;
            if (_enemyParamsLevel > _enemiesConfig.EnemiesParams.Length - 1)
                _enemyParamsLevel = _enemiesConfig.EnemiesParams.Length - 1;
            _playerVehicle.BumpsEnemy += PlayerVehicleOnBumpsEnemy;
            // Runs after _chances is filled, since it rolls each countdown from those ranges.
            InitChances();

            Barrier.Height = _spawnConfig.ObstacleWarningDistance;
        }

        /// <summary>
        /// Adds a missile to the player's lane after a bump unless one is already there, so
        /// repeated bumps don't stack missiles in one lane. The -1000f delay is passed to
        /// Missile.Spawn unchanged.
        /// </summary>
        private void PlayerVehicleOnBumpsEnemy()
        {
            var lineIndex = GetPlayerLine();
            if (_singleMissiles[lineIndex] == null)
            {
                _singleMissiles[lineIndex] = CreateMissile(lineIndex, -1000f);
            }
        }

        /// <summary>
        /// Seeds each countdown from its rolled range minus the profile's persistent SpawnChance
        /// modulo the roll, so the cadence continues across races instead of restarting. Example: a
        /// roll of 5 with SpawnChance 12 gives 5 - 12 % 5 = 3 slots. The roll is the divisor, so a
        /// range must not yield zero. Each lane also gets a fresh spawn distance.
        /// </summary>
        private void InitChances()
        {
            var levelsBeatenOnCurrentSpawnChance = _profile.SpawnChance;
            for (var type = 0; type < _currentChances.Length; type++)
            {
                var chances = _chances[type];
                var defaultValue = RandomGenerator.Next(chances[0], chances[1]);
                _currentChances[type] = (int) (defaultValue - levelsBeatenOnCurrentSpawnChance%defaultValue);
            }

            for (var i = 0; i < Background.LinesCount; i++)
            {
                _vehicleSpawnDuration[i] = GetSpawnDistance();
            }
        }

        /// <summary>
        /// Called after every expired spawn slot in Spawn, whether or not a vehicle was built. On
        /// the first wave only the GasTruck and Obstacle counters tick, so other types keep their
        /// full count until wave 1. SpawnChance is advanced on the profile, and InitChances folds
        /// that value into the next race's counters.
        /// </summary>
        private void UpdateChances()
        {
            if (_wave > 0)
            {
                for (var type = 0; type < _currentChances.Length; type++)
                    _currentChances[type] -= 1;
            }
            else
            {
                //Only enemies on first wave
                for (var type = 0; type < _firstWaveEnemies.Length; type++)
                {
                    var obstacleType = _firstWaveEnemies[type];
                    _currentChances[(int)obstacleType] -= 1;
                }
            }
            _profile.SpawnChance++;
        }

        /// <summary>
        /// Releases everything held, the daily drone included; KillAllObstacles, by contrast,
        /// leaves the drone alone.
        /// </summary>
        public void Destroy()
        {
            Destroy(_obstacles1);
            Destroy(_obstacles2);
            Destroy(_vehicles);
            Destroy(_missiles);
            Destroy(_singleMissiles);
            if (_boss != null)
            {
                _boss.Destroy();
            }
            if (_dailyDrone != null)
            {
                _dailyDrone.Destroy();
            }
        }

        private void Destroy(IObstacle[] obstacles)
        {
            for (var i = 0; i < obstacles.Length; i++)
            {
                var obstacle = obstacles[i];
                if (obstacle != null)
                {
                    obstacle.Destroy();
                }
            }
        }

        /// <summary>
        /// Creates and launches a missile in one lane and counts it as a shown obstacle in the race
        /// stats. Storing it in a lane array is left to the caller.
        /// </summary>
        private Missile CreateMissile(int lineIndex, float delay)
        {
            var line = _background.GetLine(lineIndex);
            var missile = new Missile();
            missile.Create(_enemiesConfig.Rocket, _nodesFactory, _physics, _playerVehicle, _camera, _explosionManager);
            missile.Spawn(line, _camera.Frustum, delay);
            _raceStats.ObstaclesShowed++;
            return missile;
        }

        private EnemyVehicle CreateTankVehicle(int line)
        {
            var vehicle = new TankEnemyVehicle();
            vehicle.Create(_profile, _nodesFactory, _physics, _enemiesConfig, _enemiesConfig.Tank, _playerVehicle, _bulletManager, _camera, _background, line);
            return vehicle;
        }

        private EnemyVehicle CreateShieldedVanVehicle()
        {
            var vehicle = new ShieldedVanEnemyVehicle();
            vehicle.Create(_profile, _nodesFactory, _physics, _enemiesConfig, _enemiesConfig.ShieldedVan);
            return vehicle;
        }

        private EnemyVehicle CreateGasTruckVehicle()
        {
            var vehicle = new GasTruckEnemyVehicle();
            vehicle.Create(_profile, _nodesFactory, _physics, _enemiesConfig, _enemiesConfig.GasTruck);
            return vehicle;
        }

        private EnemyVehicle CreateSimpleVehicle()
        {
            // Level comes from the current wave's weights in SpawnConfig.Enemies; the parameter
            // tier was fixed in Create.
            var level = GetLevel(_spawnConfig.Enemies);
            var enemyParams = _enemiesConfig.EnemiesParams[_enemyParamsLevel][level];
            var enemy = new SimpleEnemyVehicle();
            enemy.Create(_nodesFactory, _physics, _enemiesConfig, level, enemyParams);
            return enemy;
        }

        /// <summary>
        /// Bots get BotRivalVehicle and others RivalVehicle. Clearing _rival lets UpdateRivals
        /// fetch the next one on the following Update. Without it, GetNextObstacleType would keep
        /// returning Rival on every slot once the rival is reached. Must only run while _rival is
        /// non-null.
        /// </summary>
        private EnemyVehicle CreateRivalVehicle()
        {
            var specialEnemy = _enemiesConfig.ScoreBoardRival;
            var avatarNode = _menuNodesFactory.CreateFriendAvatarNode();
            var vehicle = _rival.BotId != 0 ? (RivalVehicle)new BotRivalVehicle() : new RivalVehicle();
            vehicle.Create(_profile, _nodesFactory, _physics, _enemiesConfig, specialEnemy, _rival, avatarNode);
            _rival = null;
            return vehicle;
        }

        /// <summary>
        /// Centers the vehicle in the lane with its Y at up minus its own height, then sets its
        /// speed relative to the player's. Lane and size values are in hundredths of world units,
        /// hence the 0.01 factors. Example: a lane at 200 with width 100 and a vehicle 60 wide give
        /// x 220, stored as 2.2.
        /// </summary>
        private void SpawnVehicle(EnemyVehicle vehicle, int lineIndex, float up)
        {
            var line = _background.GetLine(lineIndex);
            var x = line.Position + (line.Width - vehicle.Size.X) * 0.5f;
            var h = vehicle.Size.Y;
            vehicle.Position = new Vector2D(x * 0.01f, up - h * 0.01f);

            // A per-vehicle SpeedDifference overrides the shared range. Example: player speed 20,
            // range {80, 120} and a roll of 0.5 give multiplier 100 and speed 20 * 100 * 0.01 =
            // 20.
            var difference = vehicle.Params.SpeedDifference ?? _enemiesConfig.EnemySpeedDifference;
            var min = difference[0];
            var max = difference[1];
            var multiplier = min + (float) RandomGenerator.GetDouble()*(max - min);
            var speed = _playerVehicle.Speed*multiplier*0.01f;
            vehicle.SetSpeed(speed);
            // This subscription is what routes the vehicle's explosion into OnVehicleExploded. The
            // daily drone never passes through this method and is reported from Update instead.
            vehicle.Exploded += OnVehicleExploded;
        }

        /// <summary>
        /// Handles each exploding vehicle. It raises VehicleExploded, informs the challenge system
        /// and plays a size-matched explosion. It also counts toward commentary, adds kill score
        /// when the vehicle carries a prize, and for a gas truck kills nearby enemies in adjacent
        /// lanes.
        /// </summary>
        private void OnVehicleExploded(EnemyVehicle enemyVehicle)
        {
            VehicleExploded(enemyVehicle);
            _challengeSystem.EnemyKilled(enemyVehicle.EnemyType);
            // Gas trucks are recognised by class before the type switch, so their explosion size
            // doesn't depend on EnemyType.
            var gasTruckVehicle = enemyVehicle as GasTruckEnemyVehicle;
            var explosionSize = Explosion.Size.Empty;
            if (gasTruckVehicle != null)
            {
                explosionSize = Explosion.Size.GusTrack;
            }
            else
            {
                switch (enemyVehicle.EnemyType)
                {
                    case EnemyVehicle.Type.ShieldedVan:
                        explosionSize = Explosion.Size.MoneyTrack;
                        break;
                    case EnemyVehicle.Type.Enemy:
                    {
                        // Plain enemies get a small or big explosion at even odds.
                        explosionSize = RandomGenerator.GetDouble() > 0.5f ? Explosion.Size.EnemySmall : Explosion.Size.Big;
                        break;
                    }
                    case EnemyVehicle.Type.Tank:
                    {
                        explosionSize = Explosion.Size.Tank;
                        break;
                    }
                    case EnemyVehicle.Type.ShootingJeep:
                    {
                        explosionSize = Explosion.Size.Jeep;
                        break;
                    }
                    case EnemyVehicle.Type.DailyDrone:
                        {
                            explosionSize = Explosion.Size.Drone;
                            break;
                        }
                    default:
                        explosionSize = Explosion.Size.EnemySmall;
                        break;
                }
            }
            _explosionManager.Explode(enemyVehicle.Node, explosionSize, 0f, enemyVehicle.EnemyType);

            _enemiesKilledSinceLastCommentary++;
            // An equality test is enough because the counter resets to 0 right after a match and
            // rises by one per kill.
            if (_enemiesKilledTillNextCommentary == _enemiesKilledSinceLastCommentary)
            {
                GameSounds.PlayRudyExplosionCommentary();
                _enemiesKilledTillNextCommentary = RandomGenerator.Next(_commentaryInterval.LowerBound, _commentaryInterval.UpperBound);
                _enemiesKilledSinceLastCommentary = 0;
            }

            if (enemyVehicle.HasPrize)
            {
                // Score is the vehicle's KillScore times the car multiplier. With KillScore 50 and
                // multiplier 1.5 that is 75, and with two boosters found it becomes 75 * 4 = 300.
                // The cast to int drops any fraction.
                var score = enemyVehicle.Params.KillScore*_playerVehicle.InitalCarParams.KillScoreMultiplier;
                // Any of X2, StartX2 or ExtraKillScore counts, and the multiplier grows by 2 for
                // each booster found.
                var boosters = _playerVehicle.FindBooster(new List<Booster.Type>() {Booster.Type.X2, Booster.Type.StartX2, Booster.Type.ExtraKillScore});
                if (boosters.Count > 0)
                {
                    var mult = 2 * boosters.Count;
                    score *= mult;
                }
                _raceStats.KillScore += (int) score;
            }
            if (gasTruckVehicle != null)
            {
                // Finds the truck's lane. If the truck isn't in _vehicles, the loop ends at
                // LinesCount and the clamp below leaves only the last lane to check.
                var lineIndex = 0;
                for (; lineIndex < Background.LinesCount; lineIndex++)
                {
                    if (_vehicles[lineIndex] == enemyVehicle)
                        break;
                }
                var gasTruckEnemyParams = gasTruckVehicle.Params;
                // Distances are measured between collision-box centers and compared with the
                // truck's ExplosionRadius scaled by Physics.DistanceScale.
                var p = enemyVehicle.Position + new Vector2D(enemyVehicle.CollisionSize.X*0.5f, enemyVehicle.CollisionSize.Y*0.5f);
                // Only the truck's own lane and its immediate neighbours are checked, clamped to
                // the road edges.
                var minLine = Math.Max(lineIndex - 1, 0);
                var maxLine = Math.Min(Background.LinesCount - 1, lineIndex + 1);
                for (var i = minLine; i <= maxLine; i++)
                {
                    var enVehicle = _vehicles[i];
                    if (enVehicle != null && enVehicle != enemyVehicle && enVehicle.IsAlive)
                    {
                        var position = enVehicle.Position + new Vector2D(enVehicle.CollisionSize.X*0.5f, enVehicle.CollisionSize.Y*0.5f);
                        var distance = (p - position).Length();
                        if (distance < gasTruckEnemyParams.ExplosionRadius*Physics.DistanceScale)
                        {
                            // Caught vehicles are killed with the prize flag true, and each kill
                            // is also credited to the gas-truck challenge.
                            enVehicle.Kill(true);
                            _challengeSystem.EnemyKilledWithGasTruck(enVehicle.EnemyType);
                        }
                        
                    }
                }
            }
        }

        /// <summary>
        /// Builds a barrier centered in the lane with its Y at up minus its own height, and counts
        /// it as a shown obstacle.
        /// </summary>
        public Barrier CreateBarrier(int lineIndex, float up)
        {
            var line = _background.GetLine(lineIndex);
            var barrier = new Barrier();
            barrier.Create(_nodesFactory, _physics, _explosionManager);
            var x = line.Position + (line.Width - barrier.Size.X) * 0.5f;
            barrier.Position = new Vector2D(x * 0.01f, up - barrier.Size.Y * 0.01f);
            _raceStats.ObstaclesShowed++;
            return barrier;
        }
        
        /// <summary>
        /// Advances at most one wave per call, once the player's distance reaches the next
        /// threshold, using the same first-wave reduction as NextWaveDistance. It stops at the last
        /// entry so Waves[_wave + 1] stays in range.
        /// </summary>
        private void UpdateWave()
        {
            if (_wave >= _spawnConfig.Waves.Length - 1)
                return;
            var distance = _playerVehicle.Distance;
            if (_wave == 0)
            {
                if (_spawnConfig.Waves[(_wave + 1)] - _spawnConfig.FirstWaveDecrease*(int) (_profile.Level / _spawnConfig.FirstWaveLevelStep) <= distance)
                {
                    _wave++;
                }
            }
            else if (_spawnConfig.Waves[_wave + 1] <= distance)
                _wave++;
        }

        /// <summary>
        /// A pending rival that the player has reached wins outright. Otherwise the first type in
        /// enum order whose counter has run out is chosen and its counter rerolled, so lower values
        /// win ties. Returning Count means nothing ran out, and Spawn then builds a simple enemy.
        /// </summary>
        private ObstacleType GetNextObstacleType()
        {
            if (_rival != null && RivalDistance <= 0) return ObstacleType.Rival;
            if (_wave > 0)
            {
                for (var type = 0; type < _currentChances.Length; type++)
                {
                    if (_currentChances[type] <= 0)
                    {
                        var chances = _chances[type];
                        _currentChances[type] = RandomGenerator.Next(chances[0], chances[1]);
                        return (ObstacleType)type;
                    }
                }
            }
            else
            {
                //Only enemies on first wave
                for (var type = 0; type < _firstWaveEnemies.Length; type++)
                {
                    var obstacleType = (int)_firstWaveEnemies[type];
                    if (_currentChances[obstacleType] <= 0)
                    {
                        var chances = _chances[obstacleType];
                        _currentChances[obstacleType] = RandomGenerator.Next(chances[0], chances[1]);
                        return (ObstacleType)obstacleType;
                    }
                }
            }
            return ObstacleType.Count;
        }

        /// <summary>
        /// Fetches a rival only when none is pending, passing the current race score and the
        /// look-ahead distance from SpawnConfig.
        /// </summary>
        public void UpdateRivals()
        {
            if (_rival != null) return;
            _rival = _rivalSystem.GetNextRival(_raceStats.RaceScore, (int)_spawnConfig.UpcomimgRivalDistance);
        }

        /// <summary>
        /// Converts the player's collision-box center to lane units, then scans lanes from the
        /// highest index down to 1 for the first whose Position is below it; lane 0 is the
        /// fallback. Example: lanes starting at 0, 100 and 200 and a center at 150 give lane 1.
        /// </summary>
        private int GetPlayerLine()
        {
            var playerPositionX = (_playerVehicle.Position.X + _playerVehicle.CollisionSize.X * 0.5f) * 100f;
            var playerLine = 0;
            for (var i = Background.LinesCount - 1; i > 0; i--)
            {
                var line = _background.GetLine(i);
                if (line.Position < playerPositionX)
                {
                    playerLine = i;
                    break;
                }
            }
            return playerLine;
        } 

        /// <summary>
        /// The order matters. Spawn uses the wave and rival updated just before it, and dead
        /// vehicles are cleared only after their own update this frame.
        /// </summary>
        public void Update(GameTime time)
        {
            UpdateWave();
            UpdateRivals();
            if (_playerVehicle.IsAlive)
            {
                var playerLine = GetPlayerLine();
                // Changing lanes resets the camping timer and reports the move to the challenge
                // system.
                if (_playerLine != playerLine)
                {
                    _playerLine = playerLine;
                    _playerLineTime = 0f;
                    _challengeSystem.LineChanged(playerLine, Background.LinesCount);  
                }
                _playerLineTime += (float) time.ElapsedTime.TotalSeconds;
                // After ObstacleTimeToAppear seconds in one lane, and only while no barrier or
                // missile exists, the lane gets a hazard. That is a missile if an enemy vehicle is
                // in the lane, otherwise a barrier at the camera's top edge. The timer resets
                // either way.
                if (_playerLineTime >= _spawnConfig.ObstacleTimeToAppear)
                {
                    _playerLineTime = 0f;
                    if (!AnyObstacles() && !DebugParams.Instance.DisableObstacleAppearance)
                    {
                        if (_vehicles[playerLine] != null)
                        {
                            //Run into enemies
                            _singleMissiles[playerLine] = CreateMissile(playerLine, 0);
                        }
                        else
                        {
                            //Or barrier
                            var up = _camera.Frustum.Y*0.01f;
                            _obstacles1[playerLine] = CreateBarrier(playerLine, up);
                        }
                    }
                }
            }

            var distanceTraveled = _playerVehicle.Distance;
            // Distance covered this frame; Abs keeps the delta non-negative.
            var distanceDelta = Math.Abs(_lastPlayerDistance - distanceTraveled);
            _lastPlayerDistance = distanceTraveled;
            Spawn(distanceDelta);

            var frustum = _camera.Frustum;
            Update(_vehicles, time, frustum);
            // Runs after Update so vehicles that died this frame are destroyed and their lanes
            // freed for Spawn.
            UpdateVehicles(_vehicles);
            Update(_obstacles1, time, frustum);
            Update(_obstacles2, time, frustum);
            Update(_missiles, time, frustum);
            Update(_singleMissiles, time, frustum);
            if (_boss != null)
            {
                _boss.Update(time);
                if (!_boss.IsAlive)
                {
                    _boss.Destroy();
                    _boss = null;
                }
            }
            if (_dailyDrone != null)
            {
                _dailyDrone.Update(time);
                if (!_dailyDrone.IsAlive)
                {
                    // The drone never subscribes through SpawnVehicle, so its death is reported
                    // here before it is destroyed.
                    OnVehicleExploded(_dailyDrone);
                    _dailyDrone.Destroy();
                    _dailyDrone = null;
                }

            }
        }

        /// <summary>
        /// Weighted pick of a level from the row for the current wave, clamped to the last row. The
        /// row's percent weights are summed in order and compared with a roll scaled to 100 and
        /// truncated. Example: {50, 30, 20} with roll 65 reaches 50 then 80, giving level 1. The
        /// last level is the fallback and its weight is never summed.
        /// </summary>
        private int GetLevel(int[][] config)
        {
            var wave = _wave;
            if (wave >= config.Length - 1)
                wave = config.Length - 1;
            var levels = config[wave];
            var roll = (int) (RandomGenerator.GetDouble()*100d);
            var level = 0;
            var sum = 0;
            for (; level < levels.Length - 1; level++)
            {
                sum += levels[level];
                if (sum >= roll)
                    break;
            }
            return level;
        }

        /// <summary>
        /// Returns a lane mask with exactly `lines` true entries in random lanes. The first lanes
        /// are set, then LinesCount random swaps shuffle them, which never changes the count. lines
        /// must not exceed LinesCount.
        /// </summary>
        private bool[] GetPattern(int lines)
        {
            var pattern = new bool[Background.LinesCount];
            for (var i = 0; i < lines; i++)
                pattern[i] = true;
            for (var i = 0; i < Background.LinesCount; i++)
            {
                var idx1 = RandomGenerator.Next(0, Background.LinesCount);
                var idx2 = RandomGenerator.Next(0, Background.LinesCount);
                var a = pattern[idx1];
                pattern[idx1] = pattern[idx2];
                pattern[idx2] = a;
            }
            return pattern;
        }

        /// <summary>
        /// Places barriers in the lanes chosen by GetPattern, skipping lanes whose barrier is still
        /// alive and clearing those lanes from the mask. Each lane's Y is offset by i * step from
        /// `from`, giving a diagonal. Every barrier placed in one call shares a single linePattern
        /// array, which Update uses to report the group as avoided only once.
        /// </summary>
        private void SpawnObstacles(IObstacle[] obstacles, int lines, float from, float step)
        {
            var pattern = GetPattern(lines);
            var linePattern = new IObstacle[Background.LinesCount];
            for (var i = 0; i < Background.LinesCount; i++)
            {
                if (obstacles[i] != null && obstacles[i].IsAlive)
                {
                    pattern[i] = false;
                    continue;
                }
                if (pattern[i])
                {
                    var barrier = CreateBarrier(i, from - i * step);
                    obstacles[i] = barrier;
                    linePattern[i] = barrier;
                }
            }
            for (var i = 0; i < Background.LinesCount; i++)
            {
                if (pattern[i])
                {
                    // Assigned after the loop so every member sees the complete group.
                    obstacles[i].Pattern = linePattern;
                }
            }
        }

        /// <summary>
        /// Works like SpawnObstacles but for missiles. Any existing missile in a chosen lane is
        /// destroyed and replaced. Each new missile gets a random launch delay between delayFrom
        /// and delayTo, which is zero when both are zero.
        /// </summary>
        private void SpawnMissiles(IObstacle[] obstacles, int lines, float delayFrom, float delayTo)
        {
            var pattern = GetPattern(lines);
            var linePattern = new IObstacle[Background.LinesCount];
            for (var i = 0; i < Background.LinesCount; i++)
            {
                if (pattern[i])
                {
                    var delay = delayFrom + (delayTo - delayFrom)*(float) RandomGenerator.GetDouble();
                    if (obstacles[i] != null)
                    {
                        obstacles[i].Destroy();
                    }
                    var missile = CreateMissile(i, delay);
                    obstacles[i] = missile;
                    linePattern[i] = missile;
                }
            }
            for (var i = 0; i < Background.LinesCount; i++)
            {
                if (pattern[i])
                {
                    obstacles[i].Pattern = linePattern;
                }
            }
        }

        /// <summary>
        /// Uniform distance within the EnemySpawnDistance range; each lane's spawn timer restarts
        /// from this.
        /// </summary>
        private float GetSpawnDistance()
        {
            var min = _spawnConfig.EnemySpawnDistance[0];
            var max = _spawnConfig.EnemySpawnDistance[1];
            var distance = min + (float) RandomGenerator.GetDouble()*(max - min);
            return distance;
        }

        /// <summary>
        /// True when any barrier or missile exists; enemy vehicles, the boss and the drone are not
        /// counted.
        /// </summary>
        private bool AnyObstacles()
        {
            for (var i = 0; i < Background.LinesCount; i++)
            {
                if (_singleMissiles[i] != null || _obstacles1[i] != null || _obstacles2[i] != null || _missiles[i] != null)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// distanceTraveled is this frame's delta, not the total. Nothing spawns while a boss
        /// exists.
        /// </summary>
        private void Spawn(float distanceTraveled)
        {
            var frustum = _camera.Frustum;
            var up = frustum.Y*0.01f;
            if (_boss != null)
                return;
            _occupiedLines.Clear();
            for (var i = 0; i < Background.LinesCount; i++)
            {
                // Lanes with barriers or rocket groups block vehicle spawns; single missiles
                // don't.
                if (_obstacles1[i] != null || _obstacles2[i] != null || _missiles[i] != null)
                {
                    if (!_occupiedLines.Contains(i))
                        _occupiedLines.Add(i);
                }
            }
            // While obstacles are on the road, one random free lane is reserved for the rest of
            // that set and added to the occupied list, so no vehicle blocks it. A lane is reserved
            // only while fewer than 5 lanes are taken, and the loop retries until it lands on an
            // unoccupied lane.
            if (_occupiedLines.Count == 0)
                _empty = null;
            else if (_empty == null && _occupiedLines.Count < 5)
            {
                do
                {
                    var e = RandomGenerator.Next(0, Background.LinesCount);
                    if (!_occupiedLines.Contains(e))
                        _empty = e;
                } while (_empty == null);
            }
            if (_empty != null)
                _occupiedLines.Add(_empty.Value);

            for (var i = 0; i < _vehicles.Length; i++)
            {
                // A lane's timer runs down only while the lane has no vehicle and is neither
                // occupied nor reserved.
                var canSpawn = _vehicles[i] == null;
                if (canSpawn && !_occupiedLines.Contains(i))
                {
                    _vehicleSpawnDuration[i] -= distanceTraveled;
                    if (_vehicleSpawnDuration[i] > 0)
                    {
                        continue;
                    }

                    // The timer is rerolled before the type is chosen, so a slot that builds
                    // nothing still waits a full distance.
                    _vehicleSpawnDuration[i] = GetSpawnDistance();
                    var type = GetNextObstacleType();
                    EnemyVehicle vehicle = null;
                    switch (type)
                    {
                        case ObstacleType.Obstacle:
                            // Obstacle and DailyDrone slots place their objects directly and leave
                            // vehicle null.
                            SpawnRandomObstacle();
                            break;
                        case ObstacleType.GasTruck:
                            vehicle = CreateGasTruckVehicle();
                            break;
                        case ObstacleType.MoneyVan:
                            vehicle = CreateShieldedVanVehicle();
                            break;
                        case ObstacleType.ShootingJeep:
                            vehicle = CreateShootingJeepVehicle();
                            break;
                        case ObstacleType.Tank:
                            // Tank slots build a tank only when the Spin2Win feature is unlocked
                            // for the user's level; otherwise the slot stays empty.
                            var userProfile = _userInfoHolder.Profile;
                            if (_levelsConfig.IsFeatureUnlocked(LevelsConfig.Feature.Spin2Win, userProfile.Level))
                                vehicle = CreateSimpleTankVehicle();
                            break;
                        case ObstacleType.DailyDrone:
                            SpawnDailyDrone();
                            break;
                        case ObstacleType.Rival:
                            vehicle = CreateRivalVehicle();
                            break;
                        default:
                            vehicle = CreateSimpleVehicle();
                            break;
                    }
                    if (vehicle != null)
                    {
                        SpawnVehicle(vehicle, i, up);
                        // Only gas trucks, money vans and simple enemies (Count) are started here;
                        // jeeps, tanks and rivals are stored without a Start call.
                        switch (type)
                        {
                            case ObstacleType.GasTruck:
                                vehicle.Start();
                                break;
                            case ObstacleType.MoneyVan:
                                vehicle.Start();
                                break;
                            case ObstacleType.Count:
                                vehicle.Start();
                                break;
                        }
                        _vehicles[i] = vehicle;
                    }
                    // Counters tick once per expired slot, whatever was spawned.
                    UpdateChances();
                }
            }
        }

        private EnemyVehicle CreateShootingJeepVehicle()
        {
            var vehicle = new ShootingJeepEnemyVehicle();
            vehicle.Create(_profile, _nodesFactory, _physics, _enemiesConfig, _enemiesConfig.ShootingJeep, _playerVehicle, _bulletManager, _wave);
            return vehicle;
        }

        private EnemyVehicle CreateSimpleTankVehicle()
        {
            var vehicle = new SimpleTankEnemyVehicle();
            vehicle.Create(_profile, _nodesFactory, _physics, _enemiesConfig, _enemiesConfig.Tank, _playerVehicle, _bulletManager);
            return vehicle;
        }

        /// <summary>
        /// Places a tank in lane LinesCount / 2 as the boss, which halts Spawn until Update finds
        /// it dead and clears it.
        /// </summary>
        private void SpawnTank()
        {
            var frustum = _camera.Frustum;
            var up = frustum.Y*0.01f;
            var line = Background.LinesCount/2;
            var vehicle = CreateTankVehicle(line);
            SpawnVehicle(vehicle, line, up);
            _boss = vehicle;
        }

        /// <summary>
        /// Spawns at most one drone, and only when the race allows it and the profile's daily prize
        /// is not completed. The prize is refreshed first so that check reads its current state.
        /// </summary>
        private void SpawnDailyDrone()
        {
            if (_dailyDrone != null)
                return;
            if (!_dailyDroneAvailable)
                return;
            _profile.DailyPrize.Update();
            if (_profile.DailyPrize.IsCompleted)
                return;
            var v = new DailyDrone();
            v.Create(_profile, _nodesFactory, _physics, _camera, _background, _playerVehicle, _enemiesConfig, _enemiesConfig.DailyDrone);
            _dailyDrone = v;
        }

        /// <summary>
        /// Six in ten calls place barriers and the rest place rockets. up starts at the camera's
        /// top edge and is pushed further out by the current wave's obstacle spawn distance.
        /// </summary>
        private void SpawnRandomObstacle()
        {
            var frustum = _camera.Frustum;
            var up = frustum.Y*0.01f - _spawnConfig.ObstacleSpawnDistanceArray[_wave]*Physics.DistanceScale;
            
            if (RandomGenerator.GetDouble() <= 0.6f)
            {
                var lines = 0;
                var linesIdx = 0;
                // The debug forced level acts as a floor on the rolled level. Level 1 uses three
                // lanes; levels 2 and 3 use four lanes with a random gap; level 3 also adds a
                // second row. Any other level takes the lane count from RandomGenerator.Next(1,
                // 3).
                var level = Math.Max(GetLevel(_spawnConfig.Obstacles), DebugParams.Instance.ForceObstacleLevel);
                switch (level)
                {
                    case 1:
                        lines = 3;
                        break;
                    case 2:
                        lines = 4;
                        linesIdx = RandomGenerator.Next(0, _spawnConfig.SpacedObstaclesGap.Length);
                        break;
                    case 3:
                        lines = 4;
                        linesIdx = RandomGenerator.Next(0, _spawnConfig.SpacedObstaclesGap.Length);
                        break;
                    default:
                        lines = RandomGenerator.Next(1, 3);
                        break;
                }
                
                // gap is the per-lane offset in world units; levels other than 2 and 3 use the
                // first gap entry.
                var gap = _spawnConfig.SpacedObstaclesGap[linesIdx] * Physics.DistanceScale;
                SpawnObstacles(_obstacles1, lines, up, gap);
                if (level == 3)
                {
                    // The second row starts past twice the first row's full spread, plus one
                    // barrier height and DoubleObstaclesGap, and staggers the other way with -gap.
                    var up2 = up - (gap*(Background.LinesCount - 1)*2 + Barrier.Height*0.01f + _spawnConfig.DoubleObstaclesGap*Physics.DistanceScale);
                    SpawnObstacles(_obstacles2, lines, up2, -gap);
                }
            }
            else
            {
                var lines = 0;
                // Level 1 fires into three lanes, with delays spread over the spaced interval half
                // the time. Level 2 always spreads delays, using the lane count from
                // RandomGenerator.Next(4, 6). Other levels fire with zero delay, with the lane
                // count from RandomGenerator.Next(1, 3).
                var level = Math.Max(GetLevel(_spawnConfig.Rockets), DebugParams.Instance.ForceRocketLevel);
                var from = 0f;
                var to = 0f;
                switch (level)
                {
                    case 1:
                        lines = 3;
                        var spacedRockets = (RandomGenerator.Next(0, 2) == 1);
                        if (spacedRockets)
                        {
                            from = _spawnConfig.SpacedRocketsInternval[0];
                            to = _spawnConfig.SpacedRocketsInternval[1];
                        }
                        break;
                    case 2:
                        lines = RandomGenerator.Next(4, 6);
                        from = _spawnConfig.SpacedRocketsInternval[0];
                        to = _spawnConfig.SpacedRocketsInternval[1];
                        break;
                    default:
                        lines = RandomGenerator.Next(1, 3);
                        break;
                }
                SpawnMissiles(_missiles, lines, from, to);
            }
        }

        private void Draw(IObstacle[] obstacles, GameTime time, Batcher batcher)
        {
            for (var i = 0; i < obstacles.Length; i++)
            {
                var obstacle = obstacles[i];
                if (obstacle != null)
                {
                    obstacle.Draw(time, batcher);
                }
            }
        }

        /// <summary>
        /// Drawn in this order: barrier rows, vehicles, boss, missiles, then the drone.
        /// </summary>
        public void Draw(GameTime time, Batcher batcher)
        {
            Draw(_obstacles1, time, batcher);
            Draw(_obstacles2, time, batcher);
            Draw(_vehicles, time, batcher);
            if (_boss != null)
                _boss.Draw(time, batcher);
            Draw(_missiles, time, batcher);
            Draw(_singleMissiles, time, batcher);
            if (_dailyDrone != null)
            {
                _dailyDrone.Draw(time, batcher);
            }
        }

        /// <summary>
        /// Destroys and clears dead vehicles so their lanes can spawn again.
        /// </summary>
        private void UpdateVehicles(EnemyVehicle[] vehicles)
        {
            for (var i = 0; i < vehicles.Length; i++)
            {
                var vehicle = vehicles[i];
                if (vehicle != null && !vehicle.IsAlive)
                {
                    vehicle.Destroy();
                    vehicles[i] = null;
                }
            }
        }

        /// <summary>
        /// Each obstacle starts once its Y passes frustum.Y, stops once its Y passes the player's,
        /// and is removed and marked Avoided once its Y passes frustum.Y + Height.
        /// </summary>
        private void Update(IObstacle[] obstacles, GameTime time, RectangleF frustum)
        {
            var player = _playerVehicle;
            var maxDistance = (frustum.Y + frustum.Height)*0.01f;
            var minDistance = frustum.Y*0.01f;
            for (var i = 0; i < obstacles.Length; i++)
            {
                var obstacle = obstacles[i];
                if (obstacle == null)
                {
                    continue;
                }
                obstacle.Update(time);
                if (obstacle.Position.Y > minDistance)
                {
                    obstacle.Start();
                }
                if (obstacle.Position.Y > player.Position.Y)
                {
                    obstacle.Stop();
                    if (obstacle.Position.Y > maxDistance)
                    {
                        obstacle.Avoided = true;
                        var allObstaclesAvoided = false;
                        List<IObstacle> patterObstacles = null;
                        // For grouped obstacles, the challenge report waits until every member of
                        // the shared pattern is marked Avoided, so a group counts once, when its
                        // last member leaves. Example: with three barriers, the first two leave
                        // silently and the third triggers the report.
                        if (obstacle.Pattern != null)
                        {
                            patterObstacles = new List<IObstacle>(obstacle.Pattern).FindAll(obst => obst != null);
                        }
                        if (patterObstacles == null || patterObstacles.Count == 0)
                            allObstaclesAvoided = true;
                        else
                        {
                            var remained = patterObstacles.Where(obst => !obst.Avoided);
                            if (remained == null || remained.ToList().Count == 0)
                                allObstaclesAvoided = true;
                        }
                        if (obstacle.Pattern == null || allObstaclesAvoided)
                        {  
                            // Missiles and barriers count only if still alive when they leave;
                            // enemy vehicles count regardless.
                            if (obstacle is Missile && obstacle.IsAlive)
                            {
                                _challengeSystem.RocketAvoided();
                            }
                            else if (obstacle is Barrier && obstacle.IsAlive)
                            {
                                _challengeSystem.ObstacleAvoided();
                            }
                            else if (obstacle is EnemyVehicle)
                            {
                                var e = (EnemyVehicle)obstacle;
                                _challengeSystem.EnemyAvoided(e.EnemyType);
                            }
                        }

                        // Every obstacle past the far edge is destroyed and its slot freed,
                        // whether or not a report was made.
                        obstacle.Destroy();
                        obstacles[i] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Kills everything but the drone with the prize flag false.
        /// </summary>
        public void KillAllObstacles()
        {
            Kill(_obstacles1, false);
            Kill(_obstacles2, false);
            Kill(_vehicles, false);
            Kill(_missiles, false);
            Kill(_singleMissiles, false);
            if (_boss != null)
            {
                _boss.Kill(false);
            }
        }

        private void Kill(IObstacle[] obstacles, bool prize)
        {
            for (var i = 0; i < obstacles.Length; i++)
            {
                var obstacle = obstacles[i];
                if (obstacle != null)
                {
                    obstacle.Kill(prize);
                }
            }
        }

        public void ApplyRivals()
        {
        }
    }
}
