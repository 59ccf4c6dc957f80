/*
 * Contest tuning values: three periods, a spawn-stop threshold and an array of king-coin
 * probabilities.
 */
namespace BelviRen.Play.Configs
{
    public class ContestsConfig
    {
        public int ContestGetRunningContestsPeriod;
        public int ContestGetOpponentsPeriod;
        public int ContestCoinsCollectPeriod;
        public int ContestStopSpawnThreshold;
        public int[] KingCoinsProbability;
    }
}
