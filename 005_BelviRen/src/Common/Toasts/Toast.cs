/*
 * Base of every toast. The toast type selects a state name by its position in States. Apply sends
 * that name to the node's state machine and remembers the state's enter action, and IsDone reports
 * when that action has finished. Destroy returns the node to its "default" state. The subclasses
 * shown override Apply to fill extra content after calling the base.
 */
namespace BelviRen.Common.Toasts
{
	using Pulse.Events;
	using Pulse.Fsm;
	using Pulse.Scene;
	using Pulse.Actions;

	public class Toast
	{
		public Toast(Type type)
		{
			ToastType = type;
		}

		public enum Type
		{
			GotLife,
			HightScore,
			SendingGift,
			AskingGift,
			FbReward,
			Rival,
			RivalBrag,
			LevelRewardCoins,
			LevelRewardDiamonds,
			RivalRewardCollected,
			RivalRewardCollectedBrag,
			MissionCompleted,
			ChallengeCompleted,
			ChallengeReward,
			Spin2WinReward,
			DailyProgress,
			DailyComplete,
			DailyReceived,
			NewChallengeUnlocked,
			VideoReward,
			MessageSent,
			WeeklyReward,
			NextContest,
			NextContestSoon
		}

		/// <summary>
		/// Indexed by (int)ToastType, so the entry order must match the Type enum. Both have 24
		/// entries; for example, DailyProgress (index 15) maps to the sixteenth name.
		/// </summary>
		protected static readonly string[] States = 
		{
			"got_gift",
			"high_score",
			"sending_gift",
			"ask_live",
			"fb_connect_reward",
			"rival_reward_diamond",
			"rival_reward_diamond_brag",
			"level_reward_coins",
			"level_reward_diamond",
			"rival_reward_unlock",
			"rival_reward_unlock_brag",
			"collect_coins_complete",
			"challenge_reward",
			"chellenge _reward_diamond",
			"spin_to_win_reward",
			"daily_prize_progress",
			"daly_prize_complete",
			"daily_recieved",
			"new_challenge_unloked",
			"video_reward",
			"message_send",
			"scoreboard_award_dimond",
			"contestKingNextCom",
			"contestKingNextCom1"
		};

		public readonly Type ToastType;

		protected AbstractAction _action;

		/// <summary>
		/// False before Apply has run, because no action is stored yet.
		/// </summary>
		public bool IsDone
		{
			get { return _action != null && _action.IsDone; }
		}

		public virtual void Apply(Node node, AvatarHelper avatar)
		{
			var state = States[(int)ToastType];

			var stateById = node.StateMachine.FindStateById(state);
			node.StateMachine.SendEvent(new ParamEvent<string>(state));

			_action = stateById.EnterAction;
		}

		public virtual void OnBragBtnClicked()
		{
		} 

		public virtual void Destroy(Node node)
		{
			node.StateMachine.SendEvent(new ParamEvent<string>("default"));
		}
	}
}
