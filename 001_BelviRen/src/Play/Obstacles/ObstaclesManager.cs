/*
 * Runs the per-lane spawning, updating and cleanup of enemy vehicles, barriers and missiles during
 * a race. Each frame Update advances the wave from the player's distance, fetches the next rival,
 * drops a warning barrier or missile if the player stays in one lane too long, then Spawn counts
 * down per-lane distance timers and uses per-type countdown counters to pick what appears.
 * Lane-indexed arrays hold everything alive; each array is updated, culled once below the camera,
 * drawn and destroyed in a fixed order. Create must run before Update or Draw because it stores
 * the configs, fills the chance tables and subscribes to the player's bump event.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using Pulse;
using Pulse.Graphics.Batching;
using Pulse.Input;
using Pulse.Scene;
using BelviRen.Challenge;
using BelviRen.Common;
using BelviRen.Menu;
using BelviRen.Play.Boosters;
using BelviRen.Play.Configs;
using BelviRen.Play.PhysicsSystem;
using BelviRen.Play.Rivals;
using BelviRen.Social.Services;
using BelviRen.Utils;
using PlayerConfig = BelviRen.Play.Configs.PlayerConfig;

#endregion

namespace BelviRen.Play.Obstacles
{
	public class ObstaclesManager
	{
		/// <summary>
		/// One slot per lane, and null means the lane has no enemy vehicle; Spawn only fills null
		/// slots in lanes not claimed by obstacles.
		/// </summary>
		private readonly EnemyVehicle[] _vehicles = new EnemyVehicle[Background.LinesCount];
		private readonly IObstacle[] _missiles = new IObstacle[Background.LinesCount];
		/// <summary>
		/// Missiles aimed singly at the player's lane, from the lane-lingering timer or a bump;
		/// Spawn does not count these when marking lanes occupied.
		/// </summary>
		private readonly IObstacle[] _singleMissiles = new IObstacle[Background.LinesCount];
		private readonly IObstacle[] _obstacles1 = new IObstacle[Background.LinesCount];
		/// <summary>
		/// Holds the second, mirrored row of a "wall" barrier pattern; the first row goes in
		/// _obstacles1.
		/// </summary>
		private readonly IObstacle[] _obstacles2 = new IObstacle[Background.LinesCount];
		/// <summary>
		/// Scratch list rebuilt on every Spawn call from the obstacle arrays plus the reserved free
		/// lane.
		/// </summary>
		private readonly List<int> _occupiedLines = new List<int>();
		/// <summary>
		/// Remaining travel distance per lane before that lane may spawn again; Spawn subtracts the
		/// frame's distance and refills it from EnemySpawnDistance.
		/// </summary>
		private readonly float[] _vehicleSpawnDuration = new float[Background.LinesCount];

		/// <summary>
		/// In wave 0 only these two types count down and can be chosen; all other counters stay
		/// frozen until wave 1.
		/// </summary>
		private readonly ObstacleType[] _firstWaveEnemies = new[] { ObstacleType.GasTruck, ObstacleType.Obstacle };

		/// <summary>
		/// Per-type pair of bounds from SpawnConfig, indexed by ObstacleType, used to reload a
		/// type's countdown after it is picked.
		/// </summary>
		private readonly int[][] _chances = new int[(int)ObstacleType.Count][];
		/// <summary>
		/// Countdown per type: UpdateChances lowers it once per spawn attempt, and
		/// GetNextObstacleType picks a type when it reaches zero or below, then reloads it from
		/// _chances.
		/// </summary>
		private readonly int[] _currentChances = new int[(int)ObstacleType.Count];

		/// <summary>
		/// Raised for every exploded vehicle, including the daily drone, before kill scoring and
		/// gas-truck chaining.
		/// </summary>
		public event Action<EnemyVehicle> VehicleExploded;

		public EnemyVehicle[] Vehicles
		{
			get { return _vehicles; }
		}

		public IObstacle[] Obstacles1
		{
			get { return _obstacles1; }
		}

		public IObstacle[] Obstacles2
		{
			get { return _obstacles2; }
		}

		public IObstacle[] Missiles
		{
			get { return _missiles; }
		}

		public IObstacle[] SingleMissiles
		{
			get { return _singleMissiles; }
		}

		/// <summary>
		/// Rival score minus the race score; GetNextObstacleType spawns the rival once this is zero
		/// or below. Returns -1 when no rival is pending.
		/// </summary>
		public float RivalDistance
		{
			get
			{
				if (_rival == null)
				{
					return -1;
				}

				return _rival.Score - _raceStats.RaceScore;
			}
		}

		/// <summary>
		/// The next wave index is clamped to the last entry. For wave 0 the threshold shrinks with
		/// level, e.g. Waves[1]=500, FirstWaveDecrease=50, FirstWaveLevelStep=10, level 23 gives
		/// 500 - 50*2 = 400; UpdateWave uses the same formula.
		/// </summary>
		public float NextWaveDistance
		{
			get
			{
				var nextWaveIndex = _wave + 1;
				if (nextWaveIndex >= _spawnConfig.Waves.Length - 1)
				{
					nextWaveIndex = _spawnConfig.Waves.Length - 1;
				}

				if (_wave == 0)
				{
					return _spawnConfig.Waves[nextWaveIndex] - (_spawnConfig.FirstWaveDecrease * (int)(_profile.Level / _spawnConfig.FirstWaveLevelStep));
				}
				else
				{
					return _spawnConfig.Waves[nextWaveIndex];
				}
			}
		}

		public GameRival Rival
		{
			get { return _rival; }
		}

		/// <summary>
		/// Order matters: values before Count index _chances and _currentChances and are scanned in
		/// this order, so the earliest type wins when several counters expire together. Count
		/// doubles as "nothing due", which Spawn turns into a plain vehicle; Rival sits after
		/// Count, so it has no counter and is chosen only through RivalDistance.
		/// </summary>
		private enum ObstacleType
		{
			Obstacle,
			GasTruck,
			MoneyVan,
			ShootingJeep,
			DailyDrone,
			Tank,
			Count,
			Rival
		}

		private Background _background;
		private NodesFactory _nodesFactory;
		private Physics _physics;
		/// <summary>
		/// Lane kept free of new vehicles while obstacles are on screen; reset to null once no lane
		/// holds a barrier or pattern missile.
		/// </summary>
		private int? _empty;
		/// <summary>
		/// While set, Spawn returns at once, so no other enemies or obstacles appear.
		/// </summary>
		private EnemyVehicle _boss;
		private DailyDrone _dailyDrone;
		private PlayerConfig.InitialCarParams _initalCarParams;
		private PlayerVehicle _playerVehicle;
		private Camera _camera;
		private int _wave;
		private int _playerLine;
		private float _playerLineTime;
		private BulletManager _bulletManager;
		private float _lastPlayerDistance;
		private ExplosionManager _explosionManager;
		private RaceStats _raceStats;
		private ObstacleType _nextObstacle;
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
		/// Kills since the last commentary clip; reset when it reaches
		/// _enemiesKilledTillNextCommentary.
		/// </summary>
		private int _enemiesKilledSinceLastCommentary;
		private int _enemiesKilledTillNextCommentary;

		private GameConfig.InervalConfig _commentaryInterval;

		public void Create(Background background, NodesFactory nodesFactory, MenuNodesFactory menuNodesFactory,
			Physics physics, GameConfig gameConfig, PlayerVehicle playerVehicle, BulletManager bulletManager,
			ExplosionManager explosionManager, Camera camera, RaceStats raceStats, SpawnConfig spawnConfig,
			EnemiesConfig enemiesConfig, Profile profile, RivalSystem rivalSystem,
			ChallengeSystem challengeSystem, bool dailyDroneAvailable, PlayerConfig playerConfig,
			ConfigProvider configProvider, IUserInfoHolder userInfoHolder)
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
			// Initial parameters of the car currently selected in the profile.
			_initalCarParams = playerConfig.Cars[profile.SelectedVehicle];
			_configProvider = configProvider;
			_levelsConfig = _configProvider.Get<LevelsConfig>(EnumEx.GetDescription(KnownConfigs.Levels));
			_userInfoHolder = userInfoHolder;

			_wave = 0;
			// Falls back to a 6 to 12 kill interval when the game config provides none.
			_commentaryInterval = gameConfig.RudyCommentaryInterval ?? new GameConfig.InervalConfig { LowerBound = 6, UpperBound = 12 };
			_enemiesKilledTillNextCommentary = RandomGenerator.Next(_commentaryInterval.LowerBound, _commentaryInterval.UpperBound);

			_chances[(int)ObstacleType.Obstacle] = _spawnConfig.ObstacleProbability;
			_chances[(int)ObstacleType.GasTruck] = _spawnConfig.GasTruckProbability;
			_chances[(int)ObstacleType.MoneyVan] = _spawnConfig.ShieldedVanProbability;
			_chances[(int)ObstacleType.ShootingJeep] = _spawnConfig.ShootingJeepProbability;
			_chances[(int)ObstacleType.DailyDrone] = _spawnConfig.DailyDroneProbability;
			_chances[(int)ObstacleType.Tank] = _spawnConfig.TankProbability;

			// Count marks that no obstacle type is queued.
			_nextObstacle = ObstacleType.Count;
			// Enemy stat tier rises every 5 profile levels and is clamped to the last tier, e.g.
			// level 23 gives tier 4, or tier 2 if only three tiers exist.
			_enemyParamsLevel = _profile.Level / 5;

			if (_enemyParamsLevel > _enemiesConfig.EnemiesParams.Length - 1)
			{
				_enemyParamsLevel = _enemiesConfig.EnemiesParams.Length - 1;
			}

			_playerVehicle.BumpsEnemy += PlayerVehicleOnBumpsEnemy;

			// Must follow the _chances assignments above, since InitChances reads them.
			InitChances();

			// Barrier.Height is static and is read by SpawnRandomObstacle when spacing the two
			// rows of a wall.
			Barrier.Height = _spawnConfig.ObstacleWarningDistance;
		}

		/// <summary>
		/// When the player bumps an enemy, a missile is aimed at the player's lane unless a single
		/// missile is already there; the -1000 delay is passed to Missile.Spawn as is.
		/// </summary>
		private void PlayerVehicleOnBumpsEnemy()
		{
			var lineIndex = GetPlayerLine();
			if (_singleMissiles[lineIndex] == null)
			{
				var missile = CreateMissile(lineIndex, -1000);
				_singleMissiles[lineIndex] = missile;
			}
		}

		/// <summary>
		/// Seeds each countdown with the profile's running SpawnChance, e.g. a drawn interval of 7
		/// with SpawnChance 17 gives 7 - 17 % 7 = 4 attempts until due. Because UpdateChances
		/// raises SpawnChance on the profile, the phase carries over between races.
		/// </summary>
		private void InitChances()
		{
			var spawnChance = _profile.SpawnChance;
			for (var i = 0; i < _currentChances.Length; i++)
			{
				var config = _chances[i];
				var obstacleInterval = RandomGenerator.Next(config[0], config[1]);

				_currentChances[i] = (int)(obstacleInterval - (spawnChance % obstacleInterval));
			}

			for (var i = 0; i < Background.LinesCount; i++)
			{
				// Each lane gets its own random starting distance, so lanes don't spawn in
				// lockstep.
				_vehicleSpawnDuration[i] = GetSpawnDistance();
			}
		}

		/// <summary>
		/// Called once per spawn attempt, after a lane timer expires. In wave 0 only the first-wave
		/// types tick down.
		/// </summary>
		private void UpdateChances()
		{
			if (_wave > 0)
			{
				for (var i = 0; i < _currentChances.Length; i++)
				{
					_currentChances[i]--;
				}
			}
			else
			{
				for (var i = 0; i < _firstWaveEnemies.Length; i++)
				{
					var enemy = _firstWaveEnemies[i];
					_currentChances[(int)enemy]--;
				}
			}

			_profile.SpawnChance += 1;
		}

		/// <summary>
		/// The boss and daily drone live outside the arrays, so they are destroyed separately.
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
		/// Counts every missile, whether from patterns, the lane timer or a bump, in
		/// ObstaclesShowed.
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
			var model = GetLevel(_spawnConfig.Enemies);
			var enemyParams = _enemiesConfig.EnemiesParams[_enemyParamsLevel][model];
			var vehicle = new SimpleEnemyVehicle();
			vehicle.Create(_nodesFactory, _physics, _enemiesConfig, model, enemyParams);
			return vehicle;
		}

		/// <summary>
		/// A nonzero BotId selects the bot vehicle. Clearing _rival lets UpdateRivals fetch the
		/// next rival on the following frame.
		/// </summary>
		private EnemyVehicle CreateRivalVehicle()
		{
			var rivalParams = _enemiesConfig.ScoreBoardRival;
			var friendAvatarNode = _menuNodesFactory.CreateFriendAvatarNode();
			var vehicle = _rival.BotId != 0 ? new BotRivalVehicle() : new RivalVehicle();

			vehicle.Create(_profile, _nodesFactory, _physics, _enemiesConfig, rivalParams, _rival, friendAvatarNode);
			_rival = null;
			return vehicle;
		}

		/// <summary>
		/// Centers the vehicle in the lane and places it one vehicle height above up, converting
		/// sizes by 0.01. Speed is the player's speed times a random percentage from the vehicle's
		/// own SpeedDifference or the config default, e.g. range [80, 95] drawing 87.5 with player
		/// speed 10 gives 10 * 87.5 * 0.01 = 8.75.
		/// </summary>
		private void SpawnVehicle(EnemyVehicle vehicle, int lineIndex, float up)
		{
			var line = _background.GetLine(lineIndex);
			var x = line.Position + (line.Width - vehicle.Size.X) * 0.5f;
			var h = vehicle.Size.Y;

			vehicle.Position = new Vector2D(x * 0.01f, up - h * 0.01f);
			var spdMin = vehicle.Params.SpeedDifference ?? _enemiesConfig.EnemySpeedDifference;
			var min = spdMin[0];
			var max = spdMin[1];
			var m = min + (float)RandomGenerator.GetDouble() * (max - min);
			var s = _playerVehicle.Speed * m * 0.01f;

			vehicle.SetSpeed(s);
			vehicle.Exploded += OnVehicleExploded;
		}

		private void OnVehicleExploded(EnemyVehicle enemyVehicle)
		{
			VehicleExploded(enemyVehicle);

			_challengeSystem.EnemyKilled(enemyVehicle.EnemyType);

			// The gas truck is detected by its class, so its EnemyType is not consulted for the
			// explosion size.
			var gasTruck = enemyVehicle as GasTruckEnemyVehicle;
			var explosionSize = Explosion.Size.Empty;

			if (gasTruck != null)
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
						explosionSize = RandomGenerator.GetDouble() > 0.5 ? Explosion.Size.EnemyBig : Explosion.Size.EnemySmall;
						break;

					case EnemyVehicle.Type.Tank:
						explosionSize = Explosion.Size.Tank;
						break;

					case EnemyVehicle.Type.ShootingJeep:
						explosionSize = Explosion.Size.Jeep;
						break;

					case EnemyVehicle.Type.DailyDrone:
						explosionSize = Explosion.Size.Drone;
						break;

					default:
						explosionSize = Explosion.Size.EnemySmall;
						break;
				}
			}

			_explosionManager.Explode(enemyVehicle.Node, explosionSize, 0, enemyVehicle.EnemyType);

			// After a randomly drawn number of kills, a commentary clip plays and a new target
			// count is drawn from the interval.
			++_enemiesKilledSinceLastCommentary;
			if (_enemiesKilledTillNextCommentary == _enemiesKilledSinceLastCommentary)
			{
				GameSounds.PlayRudyExplosionCommentary();

				_enemiesKilledTillNextCommentary = RandomGenerator.Next(_commentaryInterval.LowerBound,
					_commentaryInterval.UpperBound);
				_enemiesKilledSinceLastCommentary = 0;
			}

			// Score is KillScore times the car's multiplier, then times 2 for each matching
			// booster found, linearly: KillScore 100, multiplier 1.5 and two boosters give 150 * 4
			// = 600.
			if (enemyVehicle.HasPrize)
			{
				var score = enemyVehicle.Params.KillScore * _playerVehicle.InitalCarParams.KillScoreMultiplier;
				var x2Booster = _playerVehicle.FindBooster(new List<Booster.Type>
				{
					Booster.Type.X2,
					Booster.Type.StartX2,
					Booster.Type.ExtraKillScore
				});

				if (x2Booster.Count > 0)
				{
					var mult = 2 * x2Booster.Count;
					score *= mult;
				}

				_raceStats.KillScore += (int)score;
			}

			// A gas truck's blast can kill live vehicles in its own and adjacent lanes whose
			// collision centers lie within ExplosionRadius (scaled by Physics.DistanceScale) of
			// the truck's center; those vehicles are killed with the prize flag set.
			if (gasTruck != null)
			{
				var lineIndex = 0;
				for (; lineIndex < Background.LinesCount; lineIndex++)
				{
					if (_vehicles[lineIndex] == enemyVehicle)
					{
						break;
					}
				}

				var gt = gasTruck.Params;
				var gtPos = enemyVehicle.Position + new Vector2D(enemyVehicle.CollisionSize.X * 0.5f,
							enemyVehicle.CollisionSize.Y * 0.5f);

				var min = Math.Max(lineIndex - 1, 0);
				var max = Math.Min(Background.LinesCount - 1, lineIndex + 1);

				for (int i = min; i <= max; i++)
				{
					var vehicle = _vehicles[i];

					if (vehicle != null && vehicle != enemyVehicle && vehicle.IsAlive)
					{
						var enemyPos = vehicle.Position + new Vector2D(vehicle.CollisionSize.X * 0.5f,
										vehicle.CollisionSize.Y * 0.5f);
						var d = (gtPos - enemyPos).Length();
						var r = gt.ExplosionRadius * Physics.DistanceScale;

						if (d < r)
						{
							vehicle.Kill(true);

							_challengeSystem.EnemyKilledWithGasTruck(vehicle.EnemyType);
						}
					}
				}
			}
		}

		/// <summary>
		/// Centers a barrier in the lane with its bottom edge at up and counts it in
		/// ObstaclesShowed.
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
		/// Advances at most one wave per frame and stops at the last wave; wave 0 uses the same
		/// level-reduced threshold as NextWaveDistance.
		/// </summary>
		private void UpdateWave()
		{
			if (_wave >= _spawnConfig.Waves.Length - 1)
			{
				return;
			}

			var pos = _playerVehicle.Distance;

			if (_wave == 0)
			{
				if (_spawnConfig.Waves[_wave + 1] - _spawnConfig.FirstWaveDecrease * (int)(_profile.Level / _spawnConfig.FirstWaveLevelStep) <=
					pos)
				{
					_wave++;
				}
			}
			else if (_spawnConfig.Waves[_wave + 1] <= pos)
			{
				_wave++;
			}
		}

		/// <summary>
		/// The rival takes priority once the player's score reaches it. Otherwise the first expired
		/// counter in scan order is reloaded and returned. Only one type is returned per call, so
		/// other expired counters remain at zero or below and win on later calls.
		/// </summary>
		private ObstacleType GetNextObstacleType()
		{
			if (_rival != null && RivalDistance <= 0)
			{
				return ObstacleType.Rival;
			}

			if (_wave > 0)
			{
				for (var i = 0; i < _currentChances.Length; i++)
				{
					if (_currentChances[i] <= 0)
					{
						var config = _chances[i];
						_currentChances[i] = RandomGenerator.Next(config[0], config[1]);
						return (ObstacleType)i;
					}
				}
			}
			else
			{
				for (int i = 0; i < _firstWaveEnemies.Length; i++)
				{
					var enemy = (int)_firstWaveEnemies[i];

					if (_currentChances[enemy] <= 0)
					{
						var config = _chances[enemy];
						_currentChances[enemy] = RandomGenerator.Next(config[0], config[1]);
						return (ObstacleType)enemy;
					}
				}
			}

			return ObstacleType.Count;
		}

		/// <summary>
		/// Requests a rival only when none is pending, so a fetched rival stays until
		/// CreateRivalVehicle consumes it.
		/// </summary>
		public void UpdateRivals()
		{
			if (_rival == null)
			{
				_rival = _rivalSystem.GetNextRival(_raceStats.RaceScore, (int)_spawnConfig.UpcomimgRivalDistance);
			}
		}

		/// <summary>
		/// The player's center x is multiplied by 100 to compare against lane positions. Scanning
		/// down from the last lane picks the highest lane starting left of the center, e.g. lanes
		/// at 0, 100, 200 and center 150 give lane 1. Lane 0's start is never checked; it is the
		/// fallback.
		/// </summary>
		private int GetPlayerLine()
		{
			var position = (_playerVehicle.Position.X + _playerVehicle.CollisionSize.X * 0.5f) * 100;
			var result = 0;
			for (int i = Background.LinesCount - 1; i > 0; i--)
			{
				var lineStart = _background.GetLine(i);
				if (lineStart.Position < position)
				{
					result = i;
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// Wave and rival state are refreshed before spawning so this frame's choices use them.
		/// </summary>
		public void Update(GameTime time)
		{
			UpdateWave();
			UpdateRivals();

			if (_playerVehicle.IsAlive)
			{
				var playerLine = GetPlayerLine();

				// Changing lanes restarts the lingering timer and reports the change to the
				// challenge system.
				if (_playerLine != playerLine)
				{
					_playerLine = playerLine;
					_playerLineTime = 0;
					_challengeSystem.LineChanged(playerLine, Background.LinesCount);
				}

				_playerLineTime += (float)time.ElapsedTime.TotalSeconds;

				// The timer resets whether or not anything is spawned. Nothing appears while any
				// barrier or missile exists. A missile is used if an enemy vehicle holds the lane,
				// otherwise a barrier at the top of the view.
				if (_playerLineTime >= _spawnConfig.ObstacleTimeToAppear)
				{
					_playerLineTime = 0;

					if (!AnyObstacles() && !DebugParams.Instance.DisableObstacleAppearance)
					{
						if (_vehicles[playerLine] != null)
						{
							_singleMissiles[playerLine] = CreateMissile(playerLine, 0);
						}
						else
						{
							var y = _camera.Frustum.Y * 0.01f;
							_obstacles1[playerLine] = CreateBarrier(playerLine, y);
						}
					}
				}
			}

			var playerDist = _playerVehicle.Distance;
			// Distance moved since the last frame, which drives the per-lane spawn timers.
			var distanceTraveled = Math.Abs(_lastPlayerDistance - playerDist);

			_lastPlayerDistance = playerDist;

			Spawn(distanceTraveled);

			var frustum = _camera.Frustum;

			Update(_vehicles, time, frustum);
			// Runs after the update so vehicles that died this frame are destroyed and their slots
			// freed.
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

			// The drone is not subscribed through SpawnVehicle, so its death is routed to
			// OnVehicleExploded here.
			if (_dailyDrone != null)
			{
				_dailyDrone.Update(time);

				if (!_dailyDrone.IsAlive)
				{
					OnVehicleExploded(_dailyDrone);
					_dailyDrone.Destroy();
					_dailyDrone = null;
				}
			}
		}

		/// <summary>
		/// Picks the row for the current wave, clamped to the last row, and walks cumulative
		/// percentages against a roll from 0 to 99. With row [50, 30, 20] and roll 65, the sums are
		/// 50 and then 80, giving level 1. The last level is returned without its entry being
		/// added.
		/// </summary>
		private int GetLevel(int[][] config)
		{
			var index = _wave;

			if (index >= config.Length - 1)
			{
				index = config.Length - 1;
			}

			var chance = config[index];
			var rnd = (int)(RandomGenerator.GetDouble() * 100);
			var level = 0;
			var sum = 0;

			for (; level < chance.Length - 1; level++)
			{
				sum += chance[level];
				if (sum >= rnd)
				{
					break;
				}
			}

			return level;
		}

		/// <summary>
		/// Marks the first `lines` lanes and shuffles them with LinesCount random swaps; swaps keep
		/// exactly `lines` true entries. `lines` must not exceed LinesCount.
		/// </summary>
		private bool[] GetPattern(int lines)
		{
			var pattern = new bool[Background.LinesCount];

			for (var i = 0; i < lines; i++)
			{
				pattern[i] = true;
			}

			for (var i = 0; i < Background.LinesCount; i++)
			{
				var a = RandomGenerator.Next(0, Background.LinesCount);
				var b = RandomGenerator.Next(0, Background.LinesCount);
				var tmp = pattern[a];
				pattern[a] = pattern[b];
				pattern[b] = tmp;
			}

			return pattern;
		}

		/// <summary>
		/// Barriers are staggered by i * step per lane. A slot holding a live barrier keeps it, and
		/// that lane gets no new barrier.
		/// </summary>
		private void SpawnObstacles(IObstacle[] obstacles, int lines, float from, float step)
		{
			var pattern = GetPattern(lines);

			for (var i = 0; i < Background.LinesCount; i++)
			{
				if (obstacles[i] == null || !obstacles[i].IsAlive)
				{
					if (pattern[i])
					{
						obstacles[i] = CreateBarrier(i, from - i * step);
					}
				}
			}
		}

		/// <summary>
		/// Any existing missile in a chosen lane is destroyed and replaced; each delay is drawn
		/// uniformly between delayFrom and delayTo, so with both 0 all missiles get delay 0.
		/// </summary>
		private void SpawnMissiles(IObstacle[] obstacles, int lines, float delayFrom, float delayTo)
		{
			var pattern = GetPattern(lines);

			for (var i = 0; i < Background.LinesCount; i++)
			{
				if (pattern[i])
				{
					var d = delayFrom + (delayTo - delayFrom) * (float)RandomGenerator.GetDouble();

					if (obstacles[i] != null)
					{
						obstacles[i].Destroy();
					}

					obstacles[i] = CreateMissile(i, d);
				}
			}
		}

		private float GetSpawnDistance()
		{
			var min = _spawnConfig.EnemySpawnDistance[0];
			var max = _spawnConfig.EnemySpawnDistance[1];

			return min + (float)RandomGenerator.GetDouble() * (max - min);
		}

		/// <summary>
		/// Vehicles are excluded; single missiles count.
		/// </summary>
		private bool AnyObstacles()
		{
			for (var i = 0; i < Background.LinesCount; i++)
			{
				if (_singleMissiles[i] != null || _obstacles1[i] != null || _obstacles2[i] != null || _missiles[i] != null)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Builds the set of lanes blocked by barriers or pattern missiles, reserves one free lane,
		/// then counts down the remaining empty lanes and spawns into those whose timer ran out.
		/// </summary>
		private void Spawn(float distanceTraveled)
		{
			var frustum = _camera.Frustum;

			var up = frustum.Y * 0.01f;

			if (_boss != null)
			{
				return;
			}

			_occupiedLines.Clear();

			for (int i = 0; i < Background.LinesCount; i++)
			{
				if (_obstacles1[i] != null || _obstacles2[i] != null || _missiles[i] != null)
				{
					if (!_occupiedLines.Contains(i))
					{
						_occupiedLines.Add(i);
					}
				}
			}

			if (_occupiedLines.Count == 0)
			{
				_empty = null;
			}
			else
			{
				// A free lane is drawn only while fewer than 5 lanes are occupied and is kept
				// until every lane clears; adding it to the occupied list keeps vehicles out of it
				// too.
				if (!_empty.HasValue && _occupiedLines.Count < 5)
				{
					do
					{
						var index = RandomGenerator.Next(0, Background.LinesCount);

						if (!_occupiedLines.Contains(index))
						{
							_empty = index;
						}
					} while (!_empty.HasValue);
				}

				if (_empty.HasValue)
				{
					_occupiedLines.Add(_empty.Value);
				}
			}

			for (var i = 0; i < _vehicles.Length; i++)
			{
				var lineIsEmpty = _vehicles[i] == null;

				if (lineIsEmpty && !_occupiedLines.Contains(i))
				{
					// The timer is refilled before the type is chosen, so types that create no
					// vehicle here (barriers, missiles, drone, locked tank) still use up the
					// lane's turn and the UpdateChances call.
					_vehicleSpawnDuration[i] -= distanceTraveled;

					if (_vehicleSpawnDuration[i] > 0)
					{
						continue;
					}

					_vehicleSpawnDuration[i] = GetSpawnDistance();

					var type = GetNextObstacleType();
					EnemyVehicle vehicle = null;
					switch (type)
					{
						case ObstacleType.Obstacle:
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
							{
								// The tank spawns only when the Spin2Win feature is unlocked at
								// the level in _userInfoHolder's profile; otherwise nothing spawns
								// for this turn.
								var profile = _userInfoHolder.Profile;
								if (_levelsConfig.IsFeatureUnlocked(LevelsConfig.Feature.Spin2Win,
									profile.Level))
								{
									vehicle = CreateSimpleTankVehicle();
								}
								break;
							}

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
						// Gas trucks, money vans and plain vehicles start at once; the others are
						// started by Update once they move below the top of the view.
						switch (type)
						{
							case ObstacleType.GasTruck:
							case ObstacleType.MoneyVan:
							case ObstacleType.Count:
								vehicle.Start();
								break;
						}
						_vehicles[i] = vehicle;
					}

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
		/// Places a tank boss in the middle lane, LinesCount / 2 (lane 2 of 5), and makes it the
		/// boss that pauses Spawn.
		/// </summary>
		private void SpawnTank()
		{
			var frustum = _camera.Frustum;
			var up = frustum.Y * 0.01f;
			var line = Background.LinesCount / 2;
			var vehicle = CreateTankVehicle(line);
			SpawnVehicle(vehicle, line, up);

			_boss = vehicle;
		}

		/// <summary>
		/// At most one drone exists at a time, and only when the drone is available and the
		/// refreshed daily prize is not completed.
		/// </summary>
		private void SpawnDailyDrone()
		{
			if (_dailyDrone != null)
			{
				return;
			}

			if (!_dailyDroneAvailable)
			{
				return;
			}

			_profile.DailyPrize.Update();

			if (_profile.DailyPrize.IsCompleted)
			{
				return;
			}

			var drone = new DailyDrone();
			drone.Create(_profile, _nodesFactory, _physics, _camera, _background, _playerVehicle, _enemiesConfig,
				_enemiesConfig.DailyDrone);

			_dailyDrone = drone;
		}

		/// <summary>
		/// With chance 0.6 a barrier pattern is spawned, otherwise missiles. The spawn line is
		/// moved above the view by the wave's entry in ObstacleSpawnDistanceArray, which must have
		/// an entry for every wave index.
		/// </summary>
		private void SpawnRandomObstacle()
		{
			var frustum = _camera.Frustum;
			var up = frustum.Y * 0.01f - _spawnConfig.ObstacleSpawnDistanceArray[_wave] * Physics.DistanceScale;

			int count;
			int index;
			int rows;
			float a, b;

			if (RandomGenerator.GetDouble() <= 0.6f)
			{
				count = 0;
				index = 0;
				var obstacleLevel = Math.Max(GetLevel(_spawnConfig.Obstacles), DebugParams.Instance.ForceObstacleLevel);

				// Level 1 fills 3 lanes with no gap index; levels 2 and 3 fill 4 lanes with a
				// random gap from SpacedObstaclesGap; other levels fill a random lane count.
				switch (obstacleLevel)
				{
					case 1: //single
						index = 3;
						break;

					case 2: //spaced
						index = 4;
						count = RandomGenerator.Next(0, _spawnConfig.SpacedObstaclesGap.Length);
						break;

					case 3: //wall
						index = 4;
						count = RandomGenerator.Next(0, _spawnConfig.SpacedObstaclesGap.Length);
						break;

					default:
						index = RandomGenerator.Next(1, 3);
						break;
				}

				var step = _spawnConfig.SpacedObstaclesGap[count] * Physics.DistanceScale;

				SpawnObstacles(_obstacles1, index, up, step);

				// A wall adds a second row further up, offset by twice the first row's stagger
				// span plus barrier height and DoubleObstaclesGap, with a negated step so its
				// stagger runs the other way; e.g. step 2 and 5 lanes give 2 * 4 * 2 = 16 before
				// the gap.
				if (obstacleLevel == 3)
				{
					var h = step * (Background.LinesCount - 1) * 2;
					var h2 = Barrier.Height * 0.01f + _spawnConfig.DoubleObstaclesGap * Physics.DistanceScale;
					var y = h + h2;

					SpawnObstacles(_obstacles2, index, up - y, -step);
				}
			}
			else
			{
				rows = 0;
				var rocketLevel = Math.Max(GetLevel(_spawnConfig.Rockets), DebugParams.Instance.ForceRocketLevel);
				a = 0;
				b = 0;

				// Level 1 fires 3 rockets with a 50% chance of spaced delays, level 2 fires a
				// random 4 or more with spaced delays, and other levels fire a few with no delay.
				switch (rocketLevel)
				{
					case 1: //Optimal
						rows = 3;
						var gap = RandomGenerator.Next(0, 2) == 1;
						if (gap)
						{
							a = _spawnConfig.SpacedRocketsInternval[0];
							b = _spawnConfig.SpacedRocketsInternval[1];
						}
						break;

					case 2: //Clusters
						rows = RandomGenerator.Next(4, 6);
						a = _spawnConfig.SpacedRocketsInternval[0];
						b = _spawnConfig.SpacedRocketsInternval[1];
						break;

					default:
						rows = RandomGenerator.Next(1, 3);
						break;
				}

				SpawnMissiles(_missiles, rows, a, b);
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
		/// Draws barriers, then vehicles and the boss, then missiles and the drone, in that order.
		/// </summary>
		public void Draw(GameTime time, Batcher batcher)
		{
			Draw(_obstacles1, time, batcher);
			Draw(_obstacles2, time, batcher);
			Draw(_vehicles, time, batcher);

			if (_boss != null)
			{
				_boss.Draw(time, batcher);
			}

			Draw(_missiles, time, batcher);
			Draw(_singleMissiles, time, batcher);

			if (_dailyDrone != null)
			{
				_dailyDrone.Draw(time, batcher);
			}
		}

		/// <summary>
		/// Frees slots of dead vehicles; their destruction is deferred to here after Update has run
		/// them.
		/// </summary>
		private void UpdateVehicles(EnemyVehicle[] vehicles)
		{
			for (var i = 0; i < vehicles.Length; i++)
			{
				var enemyVehicle = vehicles[i];

				if (enemyVehicle != null && !enemyVehicle.IsAlive)
				{
					enemyVehicle.Destroy();
					vehicles[i] = null;
				}
			}
		}

		/// <summary>
		/// Starts each item once it passes the top edge, stops it once it passes the player's y,
		/// and destroys it after the bottom edge. Live missiles and barriers leaving at the same y
		/// as the previous one are counted as one avoid, so a row counts once; vehicles are
		/// reported per type.
		/// </summary>
		private void Update(IObstacle[] obstacles, GameTime time, RectangleF frustum)
		{
			var down = (frustum.Y + frustum.Height) * 0.01f;
			var up = frustum.Y * 0.01f;

			var lastPos = 0f;

			for (var i = 0; i < obstacles.Length; i++)
			{
				var obstacle = obstacles[i];

				if (obstacle != null)
				{
					obstacle.Update(time);

					if (obstacle.Position.Y > up)
					{
						obstacle.Start();
					}

					if (obstacle.Position.Y > _playerVehicle.Position.Y)
					{
						obstacle.Stop();

						if (obstacle.Position.Y > down)
						{
							if (obstacle is Missile && obstacle.IsAlive)
							{
								if (lastPos != obstacle.Position.Y)
								{
									_challengeSystem.RocketAvoided();
								}

								lastPos = obstacle.Position.Y;
							}
							else if (obstacle is Barrier && obstacle.IsAlive)
							{
								if (lastPos != obstacle.Position.Y)
								{
									_challengeSystem.ObstacleAvoided();
								}
								lastPos = obstacle.Position.Y;
							}
							else
							{
								var vehicle = obstacle as EnemyVehicle;
								if (vehicle != null)
								{
									_challengeSystem.EnemyAvoided(vehicle.EnemyType);
								}
							}

							obstacle.Destroy();
							obstacles[i] = null;
						}
					}
				}
			}
		}

		/// <summary>
		/// Kills without awarding prizes; the daily drone is not included.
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
