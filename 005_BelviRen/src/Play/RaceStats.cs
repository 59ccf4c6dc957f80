/*
 * A mutable tally for one race that play code fills in. Scores are derived on read: RaceScore is
 * distance plus kill score, and Bonus adds a percentage of it. RecalculateDistance replaces a
 * negative distance with an estimate from top speed and elapsed time.
 */
using System;
using BelviRen.Challenge;
using BelviRen.Social.Network;
using BelviRen.Social.Network.Api.Common.Dto;
using BelviRen.Utils;

namespace BelviRen.Play
{
	public class RaceStats
	{
	    public bool GasStationSpawned;
	    public bool AnyGasStationBooster;

		private readonly int _scoreBonus;

		public int Distance;
		public int KillScore;
		public double PlayTime;
		public long GameStartTs;
		public int LevelStart;
		public int CoinsToAdd;
		public int CollectedCoins;
	    public int KingCollectedCoins;
		public long? ContestId;
		public int CoinsSkipped;
		public int BoostersCollected;
		public int BoostersSkipped;
		public Mission.Who KilledBy;
		public float MaxSpeed;
		public int ObstaclesShowed;
		public int ChallengesCompletion;
		public int EnemiesAvoided;
		public int EnemiesKilled;
		public int RivalPlayersCollected;
		public int ContinuesBought;
		public int ContinuesEarnedWithVideo;
		public int FreeContinuesUsed;
		public int GasStationsCollected;
		public int GasStationsClicked;
		public int GasStationsSpawned;
	    public float RealDistance;
		public RaceStats(int scoreBonus)
		{
			_scoreBonus = scoreBonus;
		}

		public int Bonus
		{
			// Truncated percentage: RaceScore 1200 with _scoreBonus 15 gives 180, so TotalScore is
			// 1380.
			get { return (int)((float)RaceScore*_scoreBonus*0.01f); }
		}

		
		public int TotalScore
		{
			get { return RaceScore + Bonus; }
		}

		public int RaceScore
		{
			get { return Distance + KillScore; }
		}

		/// <summary>
		/// A negative distance becomes (int)MaxSpeed times the whole seconds since GameStartTs, a
		/// Unix timestamp. For example, speed 12.7 for 30 s gives 360. The second check clamps any
		/// result that is still negative to zero.
		/// </summary>
		public void RecalculateDistance()
		{
			if (Distance < 0)
			{
			    Distance = (int)MaxSpeed * (int)(DateTimeEx.DateTimeToUnixTimestampSeconds(DateTime.UtcNow) - GameStartTs);

			}
			if (Distance < 0)
			{
				Distance = 0;
			}
		}
	}
}
