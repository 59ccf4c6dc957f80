/*
 * Base toast: each instance carries a Type whose integer value picks a state name. Apply sends
 * that name to the toast node's state machine and keeps the state's enter action. IsDone reports
 * when that action finishes, and Destroy returns the node to "default". Subclasses call base.Apply
 * and then fill texts or avatars.
 */
using System;
using Pulse;
using Pulse.Actions;
using Pulse.Events;
using Pulse.Fsm;
using Pulse.Scene;

namespace BelviRen.Common.Toasts
{
    public class Toast
    {
        /// <summary>
        /// Indexed by the integer value of Type, so the order must match the enum exactly: 21 names
        /// for values 0 to 20. For example, MissionCompleted = 10 picks "collect_coins_complete".
        /// </summary>
        protected static readonly string[] States = {
            "got_gift", 
            "high_score",
            "sending_gift",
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
            "scoreboard_award_dimond"
        };

        /// <summary>
        /// Set by Apply to the entered state's EnterAction. It is null before Apply, so a queued
        /// toast is never done.
        /// </summary>
        protected AbstractAction _action;

        public readonly Type ToastType;

        public Toast(Type type)
        {
            ToastType = type;
        }

        /// <summary>
        /// Stays false until Apply has run and the captured enter action reports done.
        /// ToastsSystem.Update polls this to end the current toast.
        /// </summary>
        public bool IsDone
        {
            get
            {
                return _action != null && _action.IsDone;
            }
        }


        public virtual void Apply(Node node, AvatarHelper avatar)
        {
            var stateName = States[(int) ToastType];
            var state = node.StateMachine.FindStateById(stateName);
            node.StateMachine.SendEvent(new ParamEvent<String>(stateName));
            _action = state.EnterAction;
        }

        /// <summary>
        /// Does nothing by default. Only the brag toasts override it.
        /// </summary>
        public virtual void OnBragBtnClicked()
        {

        } 

        /// <summary>
        /// Sends "default" to leave the toast state. ToastsSystem calls it once IsDone turns true.
        /// </summary>
        public virtual void Destroy(Node node)
        {
            node.StateMachine.SendEvent(new ParamEvent<String>("default"));
        }

        /// <summary>
        /// Numeric values index States. Adding a value needs a matching name at the same position
        /// in States.
        /// </summary>
        public enum Type
        {
            GotLife = 0,
            HightScore = 1,
            SendingGift = 2,
            FbReward = 3,
            Rival = 4,
            RivalBrag = 5,
            LevelRewardCoins = 6,
            LevelRewardDiamonds = 7,
            RivalRewardCollected = 8,
            RivalRewardCollectedBrag = 9,
            MissionCompleted = 10,
            ChallengeCompleted = 11,
            ChallengeReward = 12,
            Spin2WinReward = 13,
            DailyProgress = 14,
            DailyComplete = 15,
            DailyReceived = 16,
            NewChallengeUnlocked = 17,
            VideoReward = 18,
            MessageSent = 19,
            WeeklyReward = 20
        }
    }
}
