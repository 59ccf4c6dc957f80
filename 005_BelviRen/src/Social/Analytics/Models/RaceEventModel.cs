/*
 * Race summary payload that implements IClientEventModel directly instead of inheriting
 * ClientEventModel. It therefore declares its own EventTs, here a long, and its own SessionState
 * as plain fields without column attributes. It records coins, boosters, enemies, obstacles,
 * continues, balances and gas station counts for one game.
 */
namespace BelviRen.Social.Analytics.Models
{
    internal class RaceEventModel : IClientEventModel
    {
        public string GameId;
        public int BonusAmount;
        public int CoinsCollected;
        public int CoinsMissed;
        public int KillScore;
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
        public int FreeContinues;
        public int VideoContinues;
        /// <summary>
        /// ContestId and KingCoinsCollection are nullable, so a race can leave them null.
        /// </summary>
        public long? ContestId;
        public int? KingCoinsCollection;
        public int GasStationShow;
        public int GasStationClick;
        public int GasStationCollected;
    }
}
