/*
 * Challenge list read from config, with mission id and parameter pairs, reward and skip cost.
 */
namespace BelviRen.Challenge
{
    class ChallengesConfig
    {
        public ChallengeConfig[] Challenges;

        public class ChallengeConfig
        {
            public int[][] Missions;
            public int Reward;
            public int SkipCost;
        }
    }
}
