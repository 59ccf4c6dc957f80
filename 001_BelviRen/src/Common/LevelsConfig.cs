/*
 * Holds per-level data and the level at which each feature unlocks, and answers which feature a
 * given level unlocks and whether a feature is available at a level.
 */
namespace BelviRen.Common
{
    public class LevelsConfig
    {
        public enum Feature
        {
            Scoreboard,
            Daily,
            Continue,
            Challenge,
            Boosters,
            Spin2Win,
            /// <summary>
            /// Count ends the range GetUnlockedFeature scans and is its no-match result; the three
            /// members after it are reachable only through GetUnlockLevel and IsFeatureUnlocked.
            /// </summary>
            Count,
            UpgradeCarPopup,
            RewardedVideosAvailableFromLevel,
            LooserPopup

        }

        /// <summary>
        /// The six texts follow the enum order from Scoreboard to Spin2Win, so a feature below
        /// Count indexes its own description.
        /// </summary>
        public static readonly string[] FeatureDescriptions = new[]
        {
            "Scoreboard unlocked",
            "Daily Prize unlocked",
            "Continue unlocked",
            "Challenge unlocked",
            "Starter boosters unlocked",
            "Spin2Win unlocked"
        };


        public class UnlocksConfig
        {
            public int Scoreboard;
            public int Daily;
            public int Continue;
            public int Challenge;
            public int Boosters;
            public int Spin2Win;
            public int UpgradeCarPopup;
            public int RewardedVideosAvailableFromLevel;
            public int LooserPopup;
        }

        public class Level
        {
            public int Points;
            public int[] Prize;
            public int ScoreBonus;
            public int Tutorial;
        }

        public UnlocksConfig Unlocks;
        public Level[] Levels;

        public Feature GetUnlockedFeature(int level)
        {
            // Scans only the six features before Count and returns the first whose unlock level
            // equals level exactly; with Daily at 3 and Scoreboard at 2, level 3 yields Daily, and
            // a level no feature matches yields Count.
            for (int i = 0; i < (int) Feature.Count; i++)
            {
                int unlockLevel = GetUnlockLevel((Feature) i);
                if (unlockLevel == level)
                    return (Feature) i;
            }

            return Feature.Count;
        }

        public int GetUnlockLevel(Feature feature)
        {
            switch (feature)
            {
                case Feature.Scoreboard:
                    return Unlocks.Scoreboard;
                case Feature.Daily:
                    return Unlocks.Daily;
                case Feature.Continue:
                    return Unlocks.Continue;
                case Feature.Challenge:
                    return Unlocks.Challenge;
                case Feature.Boosters:
                    return Unlocks.Boosters;
                case Feature.Spin2Win:
                    return Unlocks.Spin2Win;
                case Feature.RewardedVideosAvailableFromLevel:
                    return Unlocks.RewardedVideosAvailableFromLevel;
                case Feature.UpgradeCarPopup:
                    return Unlocks.UpgradeCarPopup;
                case Feature.LooserPopup:
                    return Unlocks.LooserPopup;
                // Count and any other value get 0, so IsFeatureUnlocked reports them unlocked at
                // every level from 0 up; Unlocks must be set before any call.
                default:
                    return 0;
            }
        }

        public bool IsFeatureUnlocked(Feature feature, int level)
        {
            var unlockLevel = GetUnlockLevel(feature);
            // An unset unlock field stays 0, which makes that feature unlocked from level 0.
            var unlocked = unlockLevel <= level;
            return unlocked;
        }
    }
}
