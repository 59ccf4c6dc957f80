/*
 * Holds the data for one leaderboard row. LeaderBoardItemView reads it and also writes
 * ShowRivalAnimationDelay back into it.
 */
using System;
using BelviRen.Common;
using BelviRen.Common.MVC;
using BelviRen.Common.Profile;
using BelviRen.Common.UserStatistics.Data;
using BelviRen.Social.Network.Api.Common.Dto;
using BelviRen.Utils;

namespace BelviRen.Lobby.LeaderBoard
{
    public class LeaderBoardModel : IconModelBase
    {
        public VehicleParams CurrentVehicle;

		public Int32 CurrentVehicleIndex { get; set; }
		public Vehicle VehicleWon { get; set; }        
        public String AvatarId { get; set; }
        public String SocialId { get; set; }
        public String UserId { get; set; }
        public String Name { get; set; }
        public Int64 Score { get; set; }
        public Double HighScoreEver { get; set; }
        public Int32 Level { get; set; }
        public DateTime LifeSendTime { get; set; }

        public Boolean LifeSent
        {
            get
            {
                // True while less than one day has passed since LifeSendTime, measured in local
                // time. A life sent 23 hours ago gives true, 25 hours ago gives false, and an
                // unset LifeSendTime gives false.
                return (DateTime.Now - LifeSendTime) < LifeSendPeriod;
            }
        }

        public Rival.State RivalState { get; set; }
        public Rival.BraggedState BraggedState { get; set; }
        public Boolean RivalEnabled { get; set; }
        public Single ShowRivalAnimationDelay { get; set; }
        
        public Int32 Rank { get; set; }
        public Boolean Passed { get; set; }
        public Boolean IsPlayer { get; set; }
        public Int32 BotId { get; set; }
        /// <summary>
        /// Any nonzero BotId marks a bot; 0 means a real user.
        /// </summary>
        public Boolean IsBot { get { return BotId != 0; } }
		public Int32 Reward { get; set; }

	    public LeaderBoardModel() : base("")
        {
		}

        private static readonly TimeSpan LifeSendPeriod = TimeSpan.FromDays(1);
    }
}
