/*
 * Holds the unlock level of each feature and the list of level definitions, and answers which
 * feature unlocks at a level and whether a feature is unlocked at a level. Feature values before
 * Count form the set that is scanned; values after Count can be looked up by GetUnlockLevel but
 * are never returned by GetUnlockedFeature.
 */
namespace BelviRen.Common {
	public class LevelsConfig {
		public static readonly string[] FeatureDescriptions = {
			"Scoreboard unlocked",
			"Daily Prize unlocked",
			"Continue unlocked",
			"Challenge unlocked",
			"Starter boosters unlocked",
			"Spin2Win unlocked"
		};

		public enum Feature {
			Scoreboard,
			Daily,
			Continue,
			Challenge,
			Boosters,
			Spin2Win,
			Count,
			UpgradeCarPopup,
			RewardedVideosAvailableFromLevel,
			LooserPopup
		}

		public class UnlocksConfig {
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

		public class Level {
			public int Points;
			public int[] Prize;
			public int ScoreBonus;
			public int Tutorial;
		}

		public UnlocksConfig Unlocks;
		public Level[] Levels;

		/// <summary>
		/// Returns the first feature in enum order whose unlock level equals level, or Count when
		/// none matches; if Scoreboard and Daily both unlock at 5, level 5 yields Scoreboard.
		/// </summary>
		public Feature GetUnlockedFeature(int level) {
			for (int i = 0; i < (int)Feature.Count; i++) {
				int unlock = GetUnlockLevel((Feature)i);

				if (unlock == level) {
					return (Feature)i;
				}
			}

			return Feature.Count;
		}

		public int GetUnlockLevel(Feature feature) {
			switch (feature) {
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
				// Count and any unlisted value report 0, which IsFeatureUnlocked treats as
				// unlocked for every level of 0 or more.
				default:
					return 0;
			}
		}

		public bool IsFeatureUnlocked(Feature feature, int level) {
			int l = GetUnlockLevel(feature);

			return l <= level;
		}
	}
}
