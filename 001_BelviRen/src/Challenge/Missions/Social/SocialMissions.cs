/*
 * Missions driven by social and meta-game events rather than racing. Most are collect-style
 * counters that add one per event, or the reported count. UseAllLives instead measures how many
 * lives have been spent below the highest count seen. GetPlaceOnScoreboard completes in one step
 * when the position beats the target.
 */
using Newtonsoft.Json;
using Pulse;
using System;
using BelviRen.Social.Services;

namespace BelviRen.Challenge.Missions.Social
{
	class BeatHighscoreMission : CollectMission
	{
		public BeatHighscoreMission(): base(false)	{	}

		public override void BeatHighscore(long totalScore)
		{
 			base.BeatHighscore(totalScore);
            // Adds one per qualifying report, not the score itself.
            if (totalScore >= this.Target)
            {
                Collect(1);
            }
        }
	}

	class CollectDailyPrize : CollectMission
	{
		public CollectDailyPrize(): base(false)	{	}

		public override void DailyPrizeCollected()
		{
			base.DailyPrizeCollected();
			Collect(1);
		}
	}

	class ConnectToSocialNetwork : CollectMission
	{
		private readonly IUserInfoHolder _userInfoHolder;
		public ConnectToSocialNetwork(IUserInfoHolder userInfoHolder) : base(false) 
		{
			_userInfoHolder = userInfoHolder;
		}

		public override void Update(GameTime time)
		{
			base.Update(time);
			// Polled on every update. While social mode is on, one is added per call until done,
			// so a target of 1 completes on the first such update.
			if(_userInfoHolder.IsSocialMode && !this.IsDone)
			{
				this.Collect(1);
			}
		}
	}

	class GetPlaceOnScoreboard : CollectMission
	{
		public override void PlayerScoreboardPosition(int playerPosition)
		{
 			base.PlayerScoreboardPosition(playerPosition);
			// The comparison is strict. With target 3, position 2 adds 3 and completes, while
			// position 3 does not.
			if (playerPosition < this.Target)
			{
				this.Collect(this.Target);
			}
		}

		public override string Description
		{
			get
			{
				var ending = "";
				if(this.Target == 1)
				{
					ending = "st";
				}
				else if(this.Target == 2)
				{
					ending = "nd";
				}
				else if (this.Target == 3)
				{
					ending = "rd";
				}
				// Format takes the target as {0} and the English ordinal suffix as {1}. Values
				// other than 1, 2 and 3 get no suffix.
				return String.Format(this.Format, this.Target, ending);
			}
		}

		public GetPlaceOnScoreboard(): base(false)
		{
		}
	}

	class InviteFriends : CollectMission
	{
		public InviteFriends(): base(false)	{	}

		public override void FriendsInvited(int count)
		{
			base.FriendsInvited(count);
			Collect(count);
		}
	}

	class SendGiftToFriends : CollectMission
	{
		public SendGiftToFriends(): base(false)	{	}

		public override void GiftSendedToFriend()
		{
			base.GiftSendedToFriend();
			Collect(1);
		}
	}

	class UseAllLives : ReachMission
	{
		public UseAllLives(int currentLives) : base(false) 
		{
			_params.Target = currentLives;
		}

		public override void SetParam(int param) { }

		public override void LivesChanged(int lives)
		{
			base.LivesChanged(lives);
			if(!this.IsDone)
			{
				if (Target < lives)
				{
					_params.Target = lives;
				}
				// Example: starting at 3 lives gives Target 3. Lives falling to 1 give Current 2,
				// and lives rising to 5 raise Target to 5 with Current 0.
				_params.Current = Target - lives;
			}
			else
			{
				// After completion, any change in lives pins progress at 1 of 1, which keeps the
				// mission done.
				_params.Target = 1;
				_params.Current = 1;
			}
		}
	}
}
