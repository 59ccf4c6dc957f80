/*
 * Holds the data for one leaderboard row. All members are plain settable values filled elsewhere,
 * except LifeSent and IsBot, which are derived on each read.
 */
using System;
using BelviRen.Common;
using BelviRen.Common.MVC;
using static BelviRen.Common.Profile;
using BelviRen.Social.Network.Api.Common.Dto;

namespace BelviRen.Lobby.LeaderBoard
{
    public class LeaderBoardModel : IconModelBase
	{
	    /// <summary>
	    /// The base model is given an empty string.
	    /// </summary>
	    public LeaderBoardModel() : base(string.Empty)
	    {
	    }

        public int CurrentVehicleIndex { get; set; }
        public VehicleParams CurrentVehicle;
		public Vehicle VehicleWon { get; set; }

        public string AvatarId { get; set; }
        public string SocialId { get; set; }
        public string UserId { get; set; }
        public string Name { get; set; }
        public long Score { get; set; }
        public double HighScoreEver { get; set; }

        public int Level { get; set; }
		public bool KingOfRoad { get; set; }
		public DateTime LifeSendTime { get; set; }

        private static readonly TimeSpan LifeSendPeriod = TimeSpan.FromDays(1);
	    /// <summary>
	    /// Uses local DateTime.Now, so a life sent 23 hours ago still counts as sent and one sent
	    /// 25 hours ago does not.
	    /// </summary>
	    public bool LifeSent { get { return DateTime.Now - LifeSendTime < LifeSendPeriod; } }
        public Rival.State RivalState { get; set; }
        public Rival.BraggedState BraggedState { get; set; }
        public bool RivalEnabled { get; set; }
        /// <summary>
        /// LeaderBoardItemView counts this down each frame and carries it over when a row switches
        /// models.
        /// </summary>
        public float ShowRivalAnimationDelay { get; set; }
		public int Rank { get; set; }
		public bool Passed { get; set; }
		public bool IsPlayer { get; set; }
        public int BotId { get; set; }
        /// <summary>
        /// A BotId of zero means the row is not a bot.
        /// </summary>
        public bool IsBot { get { return BotId != 0; } }
        public int Reward { get; set; }
	}
}
