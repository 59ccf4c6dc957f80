/*
 * Holds game settings as plain public fields with no logic: cron-style schedules, reward amounts,
 * social and rating level thresholds, update periods, leaderboard ids, advertising options, and
 * parameters for bots and commentary timing.
 */
using BelviRen.Play.Bot;
using BelviRen.Social.Data;

namespace BelviRen.Play
{
	public class GameConfig
	{
		public string ScoreboardResetSchedule = "0 22 * * 1"; // Monday at 22:00 UTC
		public string BotsUpdateSchedule = "0 22 * * *"; // Every day at 22:00 UTC
		/// <summary>
		/// Same five-field schedule form as the two schedules above.
		/// </summary>
		public string ShowInviteFriendsSchedule = "0 22 * * 1";

		public BotParamsConfig BotParams;

		public bool OldVersion;

		public int[] ScoreboardRewards;

		public int FacebookReward;

		public int ScoreboardRivalReward;

		public int ScoreboardResetValue;
		public string ScoreboardTextResetValue;

		public int BeSocialMinLevel;
		public int RateUsMinLevel;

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
		/// Bounds for the commentary interval, held as a LowerBound and UpperBound pair.
		/// </summary>
		public InervalConfig RudyCommentaryInterval;

		public class InervalConfig
		{
			public int LowerBound;
			public int UpperBound;
		}
		
		/// <summary>
		/// Duration (in minutes) for invitation bonuses offer
		/// </summary>
		public int? InvitationDurationMinutes;

		public class BotParamsConfig
		{
			public int ScoreMultiplier;
			public int[] Score;
			public int[] Level;
			public string[] Names;
			public int[] StartLevel;
			public int[] StartScore;
		}
	}
}
