/*
 * Counter-style missions. CollectMission keeps a collected count and a target in a small struct,
 * and each subclass adds to the count from the one hook it overrides, sometimes filtered by
 * booster, enemy, powerup or death type. The one-game flag decides whether an unfinished count is
 * wiped at race end or carries across races. The distance- and score-based missions here derive
 * from DistanceMission or ReachMission instead; those keep a maximum value and reset it when a
 * rule is broken. HaveAllPowerUpsMission stands apart and counts how many booster types are active
 * at the same moment.
 */
using Newtonsoft.Json;
using System;
using BelviRen.Play;

namespace BelviRen.Challenge.Missions
{
	abstract class CollectMission : Mission
	{
		/// <summary>
		/// Only this struct is serialized, so it is the whole persisted state; runtime flags such
		/// as _collecting are not saved.
		/// </summary>
		protected struct Params
		{
			public int Collected;
			public int Target;
		}
		protected Params _params;

		public override int Current { get { return _params.Collected; } }

		public override int Target { get { return _params.Target; } }

		private readonly bool _oneGame;
		protected CollectMission(bool oneGame)
		{
			_oneGame = oneGame;
		}

		public override void SetParam(int param)
		{
			_params.Target = param;
		}

		/// <summary>
		/// Adds without a cap, so Current can pass Target; IsDone only checks &gt;=.
		/// </summary>
		protected void Collect(int count)
		{
			_params.Collected += count;
		}

		public override void EndRace()
		{
			// A one-game mission must finish inside one race. With target 50 and 30 collected, the
			// count drops back to 0, while 50 or more is kept. Multi-race missions keep their
			// count either way.
			if (_oneGame && _params.Collected < _params.Target)
			{
				_params.Collected = 0;
			}
			base.EndRace();
		}

		public override string Save()
		{
			// Writes indented JSON holding the Collected and Target fields.
			return JsonConvert.SerializeObject(_params, Formatting.Indented);
		}

		public override void Load(string config)
		{
			_params = JsonConvert.DeserializeObject<Params>(config);
		}
	}

	class AvoidObstaclesMission : CollectMission
	{
		public AvoidObstaclesMission(bool oneGame) : base(oneGame) { }

		public override void ObstacleAvoided()
		{
			base.ObstacleAvoided();
			this.Collect(1);
		}
	}

	class AvoidRocketsMission : CollectMission
	{
		public AvoidRocketsMission(bool oneGame) : base(oneGame) { }

		public override void RocketAvoided()
		{
			base.RocketAvoided();
			this.Collect(1);
		}
	}

	class BeatHighScoreMission
	{
		public BeatHighScoreMission ()
		{
		}
	}

	class BumpEnemiesMission : CollectMission 
	{
		public BumpEnemiesMission(bool oneGame) : base(oneGame) { }

		public override void BumpsEnemy()
		{
			base.BumpsEnemy();
			Collect(1);
		}
	}

	class ChangleLinesMission : CollectMission
	{
		public ChangleLinesMission() : base(false) { }

		public override void LineChanged(int line, int linesCount)
		{
			base.LineChanged(line, linesCount);
			Collect(1);
		}
	}

	/// <summary>
	/// Every skipped coin wipes unfinished distance progress, so Target is a distance to drive
	/// without missing a coin. Progress carries across races.
	/// </summary>
	class CollectAllCoinsMission : DistanceMission
	{
		public override void PowerupSkipped(Play.Powerups.Powerup.Type powerupType)
		{
			base.PowerupSkipped(powerupType);
			if(powerupType == Play.Powerups.Powerup.Type.Coin)
			{
				this.Reset();
			}
		}

		public CollectAllCoinsMission() : base(false) { }
	}

	class CollectBoosterMission : CollectMission
	{
		private readonly Play.Boosters.Booster.Type _boosterType;
		public CollectBoosterMission(Play.Boosters.Booster.Type type, bool oneGame) : base(oneGame)
		{
			_boosterType = type;
		}

		/// <summary>
		/// Counts only pickups of the booster type given to the constructor.
		/// </summary>
		public override void BoosterCollected(Play.Boosters.Booster.Type type)
		{
			if (_boosterType == type)
			{
				Collect(1);
			}
		}
	}

	class CollectCoinsMission : CollectMission
	{
		public CollectCoinsMission(bool oneGame) : base(oneGame) { }

		/// <summary>
		/// Adds the full reported count per call rather than one.
		/// </summary>
		public override void CoinsCollected(int count)
		{
			base.CoinsCollected(count);
			Collect(count);
		}
	}

	class CollectCoinsMissionWithBooster : CollectMission
	{
		private readonly Play.Boosters.Booster.Type _boosterType;
		public CollectCoinsMissionWithBooster(bool oneGame, Play.Boosters.Booster.Type boosterType) : base(oneGame)
		{
			_boosterType = boosterType;
		}

		/// <summary>
		/// True while the chosen booster is active. It is set on BoosterStarted and cleared on
		/// BoosterEnded for that type only, so another booster ending does not stop counting.
		/// </summary>
		private bool _collecting = false;

		public override void CoinsCollected(int count)
		{
			base.CoinsCollected(count);
			if (_collecting)
			{
				Collect(count);
			}
		}

		public override void BoosterStarted(Play.Boosters.Booster.Type type)
		{
			base.BoosterStarted(type);
			if (_boosterType == type)
			{
				_collecting = true;
			}
		}
		public override void BoosterEnded(Play.Boosters.Booster.Type type)
		{
			if (_boosterType == type)
			{
				_collecting = false;
			}
			base.BoosterEnded(type);
		}
	}

	class CollectRepairKitMission : CollectMission
	{
		public override void PowerupCollected(Play.Powerups.Powerup.Type type)
		{
			base.PowerupCollected(type);
			if (type == Play.Powerups.Powerup.Type.RepairKit)
			{
				Collect(1);
			}
		}

		public CollectRepairKitMission(bool oneGame) : base(oneGame) { }
	}

	class CrashInObstaclesMission : CollectMission
	{
		public CrashInObstaclesMission(bool oneGame) : base(oneGame) { }

		public override void KilledBy(Who who)
		{
			base.KilledBy(who);
			// Counts only deaths caused by an obstacle.
			if (who == Who.Obstacle)
			{
				Collect(1);
			}
		}
	}

	class CrashInRocketsMission : CollectMission
	{
		public CrashInRocketsMission(bool oneGame) : base(oneGame) { }

		public override void KilledBy(Who who)
		{
			base.KilledBy(who);
			if (who == Who.Rocket)
			{
				Collect(1);
			}
		}
	}

	class DieInFirstSecondsMission : ReachMission
	{
		private RaceStats _raceStats;
		public override void RaceStats(RaceStats raceStats)
		{
			_raceStats = raceStats;
		}

		/// <summary>
		/// Target is compared with PlayTime, so it acts as a time limit in the same units. Dying
		/// earlier sets Current to Target and completes the mission. _raceStats holds the last
		/// RaceStats report, so one must have arrived before the death.
		/// </summary>
		public override void KilledBy(Who who)
		{
			base.KilledBy(who);
			if (_raceStats.PlayTime < this.Target)
			{
				SetValue(this.Target);
			}
		}

		public DieInFirstSecondsMission() : base(true)
		{
		}
	}

	class DriveOnOuterLanesMission : DistanceMission
	{
		private bool _flag = false;
		public DriveOnOuterLanesMission() : base(true) {}

		public override void LineChanged(int line, int linesCount)
		{
			base.LineChanged(line, linesCount);
			// Outer lanes are index 0 and linesCount - 1, for example lanes 0 and 3 of four. _flag
			// starts false, so no distance counts before the first lane change.
			_flag = line == 0 || line == linesCount - 1;
			if(!_flag)
			{
				Reset();
			}
		}

		protected override bool CheckRule
		{
			get
			{
				return _flag;
			}
		}
	}

	class HaveAllPowerUpsMission : Mission
	{
		/// <summary>
		/// One slot per booster type, indexed by the type's integer value; Recalculate counts the
		/// slots set to true.
		/// </summary>
		private readonly bool[] _flags = new bool[4];

		private int _current;
		private bool _done;
		public override int Target { get { return 4; } }
		/// <summary>
		/// Once _done is set this reports 4 regardless of the live count. Only _done is saved.
		/// </summary>
		public override int Current { get { return _done ? 4 : _current; } }

		public override string Save()
		{
			return _done.ToString();
		}

		public override void Load(string config)
		{
			_done = bool.Parse(config);
		}

		public override void SetParam(int param) { }

		public override void BoosterStarted(Play.Boosters.Booster.Type type)
		{
			_flags[(int)type] = true;
			this.Recalculate();
		}

		public override void BoosterEnded(Play.Boosters.Booster.Type type)
		{
			_flags[(int)type] = false;
			this.Recalculate();
		}

		private void Recalculate()
		{
			int count = 0;
			for(int i = 0; i < 4; ++i)
			{
				if(_flags[i])
				{
					count++;
				}
			}

			// Latches: having all four active once completes the mission, and later booster ends
			// do not undo it.
			if(count == 4)
			{
				_done = true;
			}

			_current = count;
		}

		public override void EndRace()
		{
			base.EndRace();
			// Clears the live count between races while keeping _done.
			_current = 0;
		}
	}

	class KillAllEnemiesMission : DistanceMission
	{
		public override void EnemyAvoided(Play.Obstacles.EnemyVehicle.Type enemyType)
		{
			base.EnemyAvoided(enemyType);
			// Any avoided enemy resets unfinished distance progress.
			this.Reset();
		}

		public KillAllEnemiesMission() : base(false) { }
	}

	class KillEnemiesMission : CollectMission
	{
		public KillEnemiesMission(bool oneGame) : base(oneGame) { }

		public override void EnemyKilled(Play.Obstacles.EnemyVehicle.Type type)
		{
			base.EnemyKilled(type);
			Collect(1);
		}
	}

	class KillEnemiesWithBoosterMission : CollectMission
	{
		private readonly Play.Boosters.Booster.Type _boosterType;
		public KillEnemiesWithBoosterMission(bool oneGame, Play.Boosters.Booster.Type boosterType) : base(oneGame)
		{
			_boosterType = boosterType;
		}

		private bool _collecting = false;

		public override void EnemyKilled(Play.Obstacles.EnemyVehicle.Type type)
		{
			base.EnemyKilled(type);
			if (_collecting)
			{
				Collect(1);
			}
		}

		public override void BoosterStarted(Play.Boosters.Booster.Type type)
		{
			base.BoosterStarted(type);
			if (_boosterType == type)
			{
				_collecting = true;
			}
		}
		public override void BoosterEnded(Play.Boosters.Booster.Type type)
		{
			if (_boosterType == type)
			{
				_collecting = false;
			}
			base.BoosterEnded(type);
		}
	}

	class KillEnemiesWithGusTruckMission : CollectMission
	{
		public KillEnemiesWithGusTruckMission(bool oneGame) : base(oneGame) { }

		public override void EnemyKilledWithGasTruck(Play.Obstacles.EnemyVehicle.Type type)
		{
			base.EnemyKilledWithGasTruck(type);
			Collect(1);
		}
	}

	class KillEnemyMission : CollectMission
	{
		private readonly Play.Obstacles.EnemyVehicle.Type _type;
		public KillEnemyMission(Play.Obstacles.EnemyVehicle.Type type, bool oneGame) : base(oneGame) 
		{
			_type = type;
		}

		public override void EnemyKilled(Play.Obstacles.EnemyVehicle.Type type)
		{
			base.EnemyKilled(type);
			if(_type == type)
			{
				Collect(1);
			}
		}
	}

	class ReachDistance : ReachMission 
	{
		public override void RaceStats(RaceStats raceStats)
		{
			base.RaceStats(raceStats);
			// Current becomes the greatest race distance reported. SetValue never lowers it, and
			// the one-game flag resets it at race end if the target was not met.
			SetValue(raceStats.Distance);
		}

		public ReachDistance() : base(true) { }
	}

	class ReachDistanceWithoutDamage : ReachDistance
	{
		public override void DamageTaken(int hits)
		{
			base.DamageTaken(hits);
			Reset();
		}
	}

	class ScoreMission : ReachMission
	{
		private int _lastScore;

		public override void StartRace()
		{
			base.StartRace();
			// Zeroed each race so that race's score is counted from zero.
			_lastScore = 0;
		}

		public override void RaceStats(RaceStats raceStats)
		{
			// The in-race score is credited during the race. SummarizeStats then credits only what
			// the final total adds beyond it.
			CheckStats(raceStats.RaceScore);
			base.RaceStats(raceStats);
		}

		public override void SummarizeStats(RaceStats raceStats)
		{
			CheckStats(raceStats.TotalScore);
			base.SummarizeStats(raceStats);
		}

		private void CheckStats(int score)
		{
			// Delta against the last credited score. With last 120 and new 200, 80 is added to
			// Current; a lower or equal score adds nothing and leaves _lastScore unchanged.
			var delta = score - _lastScore;
			if(delta > 0)
			{
				SetValue(Current + delta);
				_lastScore = score;
			}
		}

		public ScoreMission(bool oneGame) : base(oneGame) { }
	}

	class ScorePointsMission : ScoreMission
	{
		public ScorePointsMission() : base(true) { }
	}

	class ScorePointsWithoutBoosters : ScoreMission
	{
		public ScorePointsWithoutBoosters() : base(true) { }

		public override void BoosterCollected(Play.Boosters.Booster.Type type)
		{
			base.BoosterCollected(type);
			// Any booster pickup wipes unfinished score progress.
			Reset();
		}
	}

	class ScorePointsWithoutPowerups : ScoreMission
	{
		public ScorePointsWithoutPowerups() : base(true) { }

		public override void PowerupCollected(Play.Powerups.Powerup.Type type)
		{
			base.PowerupCollected(type);
			// Any powerup pickup wipes unfinished score progress.
			Reset();
		}
	}

	class SideSwipeEnemiesMission : CollectMission
	{
		public SideSwipeEnemiesMission(bool oneGame) : base(oneGame) { }

		public override void SideSwipeEnemy()
		{
			Collect(1);
			base.SideSwipeEnemy();
		}
	}

	class SideSwipeObstaclesMission : CollectMission
	{
		public SideSwipeObstaclesMission(bool oneGame) : base(oneGame) { }

		public override void SideSwipeObstacle()
		{
			base.SideSwipeObstacle();
			this.Collect(1);
		}
	}
}
