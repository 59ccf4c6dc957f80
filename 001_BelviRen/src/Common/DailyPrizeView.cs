/*
 * Drives the daily-prize screen built from a node that the menu factory makes. InitializeControls
 * finds the day rewards, day timers, key icons, countdown digits, badge and button by id or
 * numbered pattern. The caller fills prize amounts with InitRewards and SetRewardValue, colours
 * days and keys with SetViewState, and updates countdowns with SetTimerValue. States are changed
 * by sending string events to node state machines. SetViewState must run before SetTimerValue,
 * because it sets _currentDayNumber, which the timer uses to pick which days get countdowns.
 */
using BelviRen.Lobby;
using BelviRen.Menu;
using BelviRen.Utils;
using Pulse.Events;
using Pulse.Scene;
using System;
using System.Linq;

namespace BelviRen.Common {
    class DailyPrizeView : Screen, IDailyPrizeView {
        /// <summary>
        /// These counts fix how many nodes each pattern lookup returns and how many entries the
        /// loops below read.
        /// </summary>
        const int MaxDaysCount = 7;
        const int MaxKeysCount = 5;
        const int TimerDigitsCount = 6;
        const string TimeFormat = "{0:00}:{1:00}:{2:00}";

        #region IDailyPrizeView impl

        public event Action CloseBtnClicked = () => { };

        public void Create(MenuNodesFactory menuNodesFactory, TopPanel topPanel) {
            base.Create(menuNodesFactory, topPanel);
        }

        protected override Node CreateNode(MenuNodesFactory menuNodesFactory) {
            return menuNodesFactory.CreateDailyPrizeNode();
        }

        protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node) {
            menuNodesFactory.DestroyDailyPrizeNode(node);
        }

        protected override void InitializeControls(Node node) {
            base.InitializeControls(node);
            _daysTimersValue = node.FindByPattern<TextRendererNode>("timer_{0}", MaxDaysCount);
            _daysRewards = node.FindByPattern<Node>("reward_{0}", MaxDaysCount);
            // Each reward node's "result" text child shows that day's prize amount.
            _daysRewardsValue = _daysRewards.Select(r => r.FindById<TextRendererNode>("result")).ToArray();
            _keys = node.FindByPattern<Node>("key_{0}", MaxKeysCount);

            _timerNode = node.FindById<Node>("timer");
            // The countdown digits are looked up inside the timer node rather than the root node.
            _timerDigits = _timerNode.FindByPattern<TextRendererNode>("timer_{0}", TimerDigitsCount);

            _keysCountNode = node.FindById<Node>("keys");
            _doneBadge = node.FindById<Node>("done_daily");
            _okBtn = node.FindById<ButtonNode>("okBtn");

            _rewardPicture = node.FindById<Node>("resultPicture");
            _rewardValue = node.FindById<TextRendererNode>("dalyCoins");

            // The handler is removed in DeinitializeControls, so each node lifetime holds one
            // subscription.
            _okBtn.Clicked += OnOkBtnClicked;
        }

        protected override void DeinitializeControls(Node node) {
            base.DeinitializeControls(node);
            _okBtn.Clicked -= OnOkBtnClicked;
        }

        protected virtual void OnOkBtnClicked() {
            // The event is raised before FireClose, so listeners run while the screen is still
            // open.
            CloseBtnClicked();
            FireClose();
        }

        public void InitRewards(PrizeModel[] prizes) {
            // Iterates view slots; prizes beyond the slot count are ignored, and slots without a
            // prize keep their text.
            for (int i = 0; i < _daysRewardsValue.Length; i++) {
                if (i < prizes.Length) {
                    _daysRewardsValue[i].EditedLine.Text = prizes[i].Value.ToString();
                }
            }
        }

        public void SetRewardValue(int value, bool isCoins) {
            _rewardPicture.StateMachine.SendEvent(new ParamEvent<string>(isCoins ? "coins" : "gems"));
            _rewardValue.EditedLine.Text = value.ToString();
        }

        public void SetTimerValue(TimeSpan time) {
            // GetDigits concatenates the hour, minute and second parts, and the loop reads exactly
            // TimerDigitsCount of them.
            var digits = time.GetDigits();
            for (int i = 0; i < TimerDigitsCount; i++) {
                _timerDigits[i].EditedLine.Text = digits[i];
            }

            //time
            var currentTimer = time;
            for (int i = _currentDayNumber + 1; i < _daysTimersValue.Length; i++) {
                // TotalHours is used, so later days can show more than 24 hours; with index 2
                // current and 03:15:00 left, index 3 shows 03:15:00 and index 4 shows 27:15:00.
                _daysTimersValue[i].EditedLine.Text = string.Format(TimeFormat, ((int) currentTimer.TotalHours), currentTimer.Minutes, currentTimer.Seconds);                
                currentTimer += TimeSpan.FromDays(1);
            }
        }

        public void SetViewState(int dayNumber, int allKeysCount, int collectedKeysCount) {
            SetDayNumber(dayNumber);
            SetKeys(allKeysCount, collectedKeysCount);
        }

        void SetDayNumber(int dayNumber) {
            // Converts the 1-based day to a 0-based slot index.
            _currentDayNumber = dayNumber - 1;

            // Earlier days get Red, later days get Gray, and the current day gets Green; the event
            // sent is the enum's Description text.
            for (int i = 0; i < _daysRewards.Length; i++) {
                if (i < _currentDayNumber) {
                    SetRewardState(i, RewardState.Red);
                } else if (i > _currentDayNumber) {
                    SetRewardState(i, RewardState.Gray);
                } else if (i == _currentDayNumber) {
                    SetRewardState(i, RewardState.Green);
                }
            }
        }

        void SetKeys(int allKeysCount, int collectedKeysCount) {
            _keysCountNode.StateMachine.SendEvent(new ParamEvent<string>(allKeysCount.ToString()));
            EnableKeys(collectedKeysCount);
            // Once all keys are collected, the current day is marked Red and the next day Green;
            // on day 7 the next index is past the end and is ignored by SetRewardState.
            if (allKeysCount == collectedKeysCount) {
                _doneBadge.StateMachine.SendEvent(new ParamEvent<string>("done"));
                _timerNode.StateMachine.SendEvent(new ParamEvent<string>("result"));
                SetRewardState(_currentDayNumber, RewardState.Red);
                SetRewardState(_currentDayNumber + 1, RewardState.Green);
            } else {
                _doneBadge.StateMachine.SendEvent(new ParamEvent<string>("empty"));
                _timerNode.StateMachine.SendEvent(new ParamEvent<string>("timer"));
                SetRewardState(_currentDayNumber, RewardState.Green);
                // While keys are missing, the current day's own countdown text is cleared.
                _daysTimersValue[_currentDayNumber].EditedLine.Text = string.Empty;
            }
        }

        void EnableKeys(int count) {
            for (int i = 0; i < _keys.Length; i++) {
                // The first count keys are enabled, and the rest are disabled.
                _keys[i].StateMachine.SendEvent(new ParamEvent<string>(i < count ? "enabled" : "disabled"));
            }
        }

        void SetRewardState(int rewardNumber, RewardState state) {
            // Guards indexes past the last day, such as _currentDayNumber + 1 on the final day.
            if (rewardNumber < _daysRewards.Length) {
                _daysRewards[rewardNumber].StateMachine.SendEvent(new ParamEvent<string>(state.GetDescription()));
            }
        }
        #endregion IDailyPrizeView impl

        Node _keysCountNode;
        Node[] _keys;
        Node _doneBadge;

        ButtonNode _okBtn;
        Node[] _daysRewards;
        TextRendererNode[] _daysRewardsValue;
        TextRendererNode[] _daysTimersValue;
        TextRendererNode[] _timerDigits;
        Node _timerNode;

        Node _rewardPicture;
        TextRendererNode _rewardValue;

        int _currentDayNumber;

        /// <summary>
        /// Each Description string is the event sent to a reward node's state machine.
        /// </summary>
        enum RewardState {
            [Description("done")]    Green,
            [Description("unlocked")]Red,
            [Description("locked")]  Gray
        }
    }

    static partial class TimeSpanEx {
        public static System.Collections.Generic.IList<string> GetDigits(this TimeSpan time) {
            var result = new System.Collections.Generic.List<string>(6);
            // TimeSpan.Hours excludes whole days, so 1 day 2 hours yields hour 2 here.
            result.AddRange(GetDigits(time.Hours));
            result.AddRange(GetDigits(time.Minutes));
            result.AddRange(GetDigits(time.Seconds));

            return result;
        }
    }
}
