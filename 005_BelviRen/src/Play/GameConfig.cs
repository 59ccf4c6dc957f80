/*
 * Holds game settings as public fields with no logic of their own. These cover bot score and level
 * tables, reward amounts, minimum levels for prompts, refresh periods, leaderboard ids, ad
 * providers and schedules.
 */
using Newtonsoft.Json;

namespace BelviRen.Play
{
	public class GameConfig
	{
		/// <summary>
		/// Bot data is kept as separate arrays, and nothing here ties their lengths to one another.
		/// </summary>
		public class BotParamsConfig 
		{
			public int ScoreMultiplier;
			public int[] Score;
			public int[] Level;
			public string[] Names;

			public int[] StartLevel;
			public int[] StartScore;
		}

		public class InervalConfig
		{
			public int LowerBound;
			public int UpperBound;
		}

		public BotParamsConfig BotParams;
		public bool OldVersion;
		public int[] ScoreboardRewards;
		public int FacebookReward;
		public int ScoreboardRivalReward;
		public int ScoreboardResetValue;
		public string ScoreboardTextResetValue;
		public int BeSocialMinLevel;
		public int RateUsMinLevel;
		public int RacesBeforeUpgradePopup;

		public int ReportUserActivityPeriod;
		public int SocialProfileUpdatePeriod;
		public int GiftsUpdatePeriod;
		public int ScoreBoardUpdatePeriod;

		public string GameCenterLeaderboardIdIOS;
		public string GameCenterLeaderboardIdAndroid;
		public int[] AdvertisingProviders;
		public int VideoReward;

		public int MaxRewardedVideoPerSession;
		public int RewardedVideoSessionDelay;

		/// <summary>
		/// These nullable ints let an absent setting be told apart from zero, so readers must
		/// handle null.
		/// </summary>
		public int? MaxLanmezaInvitesCount;
		public int PersonalOffersUpdatePeriod;
		public int? InAppGetListPeriodMinutes;
		public int? InAppShowAfterNumberOfRaces;
		public int? InterstitialShowAfterNumberOfRaces;
		public InervalConfig RudyCommentaryInterval;
		public int? InvitationDurationMinutes;
		/// <summary>
		/// The schedule strings start with cron-style five-field defaults and keep them unless
		/// something assigns over them.
		/// </summary>
		public string ScoreboardResetSchedule = "0 22 * * 1";
		public string BotsUpdateSchedule = "0 22 * * *";
		public string ShowInviteFriendsSchedule = "0 22 * * 1";
		public int CollectCoinsUpdatePeriod;
		public int ContestsAvatarCacheCount;
	}
}
