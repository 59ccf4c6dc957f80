/*
 * Per-race counters that the play systems fill in directly, plus scores derived from them on each
 * read.
 */
using BelviRen.Challenge;

namespace BelviRen.Play
{
	public class RaceStats
	{
		private readonly int _scoreBonus;

		public int Distance;
		public int KillScore;
		public double PlayTime;
		public long GameStartTs;
		public int LevelStart;
		public int CoinsToAdd;

		public int CollectedCoins;
		public int CoinsSkipped;
		public int BoostersCollected;
		public int BoostersSkipped;
		public Mission.Who KilledBy;
		public bool GasStationSpawned;
		public bool AnyGasStationBooster;
		public float MaxSpeed;

		public int ObstaclesShowed;
		public int ChallengesCompletion;
		public int EnemiesAvoided;
		public int EnemiesKilled;

		public int RivalPlayersCollected;

		public int LivesUsed;

		public RaceStats(int scoreBonus)
		{
			_scoreBonus = scoreBonus;
		}

		/// <summary>
		/// _scoreBonus is a percentage of RaceScore, truncated. Distance 900 plus KillScore 100
		/// with a bonus of 15 gives 150, so TotalScore is 1150.
		/// </summary>
		public int Bonus => (int)(RaceScore * _scoreBonus * 0.01f);
		public int TotalScore => RaceScore + Bonus;
		public int RaceScore => Distance + KillScore;
	}
}
