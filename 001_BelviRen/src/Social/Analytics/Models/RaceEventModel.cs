/*
 * Payload of RaceEvent. It implements IClientEventModel directly rather than extending
 * BaseClientEventModel, so it declares its own SessionState and keeps EventTs and GameEndTs as
 * numbers.
 */
namespace BelviRen.Social.Analytics.Models
{
	class RaceEventModel : IClientEventModel
	{
		public string GameId;

		public int BonusAmount;

		public int CoinsCollected;

		public int CoinsMissed;

		public int KillScore;

		/// <summary>
		/// Race start time taken from the stats; GameEndTs holds the event's creation timestamp.
		/// </summary>
		public long EventTs;

		public long GameEndTs;

		public int LevelStart;

		public int BoostersCollected;

		public int BoostersMissed;

		public string KilledBy;

		public float MaxSpeed;

		public int ObstaclesShowed;

		public int EnemiesShowed;

		public int EnemiesKilled;

		public int ChallengesCompletion;

		public string SessionState;

		public int CoinsBalance;

		public int GemsBalance;

		public int LivesBalance;

		public int LivesUsed;

		public int VehicleType;
		
		public int Distance;

		public int FriendsCollectedBounties;

		public int CoinsMultiplier;
	}
}
