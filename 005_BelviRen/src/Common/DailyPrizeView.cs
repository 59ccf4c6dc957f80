/*
 * Renders the daily prize screen. InitializeControls looks up nodes by id and by numbered
 * patterns, and the setters drive those nodes by sending string events to their state machines and
 * writing text lines. SetViewState colours the day tiles and key row from the model's numbers and
 * stores the zero-based current day. SetTimerValue then uses that stored day to fill countdowns
 * for the days after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Lobby;
using BelviRen.Menu;
using BelviRen.Network.Utils;
using BelviRen.Utils;

namespace BelviRen.Common
{
    internal class DailyPrizeView : Screen, IDailyPrizeView
    {
        /// <summary>
        /// These are the numbers of day tiles, keys and countdown digits looked up through the
        /// numbered patterns in InitializeControls.
        /// </summary>
        private const int MaxDaysCount = 7;
        private const int MaxKeysCount = 5;
        private const int TimerDigitsCount = 6;
        private const string TimeFormat = "{0:00}:{1:00}:{2:00}";

        /// <summary>
        /// The descriptions, not the member names, are the events sent to a tile's state machine.
        /// </summary>
        private enum RewardState
        {
            [Description("done")]
            Green,
            [Description("unlocked")]
            Red,
            [Description("locked")]
            Gray
        }

        private ButtonNode _okBtn;
        private Node _keysCountNode;
        private Node[] _keys;
        private Node _doneBadge;
        private Node[] _daysRewards;
        private TextRendererNode[] _daysRewardsValue;
        private TextRendererNode[] _daysTimersValue;
        private TextRendererNode[] _timerDigits;
        private Node _timerNode;
        private Node _rewardPicture;
        private TextRendererNode _rewardValue;
        /// <summary>
        /// Zero-based index of today's tile, set by SetDayNumber; SetKeys and SetTimerValue rely on
        /// SetViewState having run first.
        /// </summary>
        private int _currentDayNumber;

        public event Action CloseBtnClicked = () => { };

        public void Create(MenuNodesFactory menuNodesFactory, TopPanel topPanel)
        {
            base.Create(menuNodesFactory, topPanel);
        }

        protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
        {
            return menuNodesFactory.CreateDailyPrizeNode();
        }

        protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
        {
            menuNodesFactory.DestroyDailyPrizeNode(node);
        }

        protected override void InitializeControls(Node node)
        {
            base.InitializeControls(node);
            _daysTimersValue = node.FindByPattern<TextRendererNode>("timer_{0}", MaxDaysCount);
            _daysRewards = node.FindByPattern<Node>("reward_{0}", MaxDaysCount);
            // Each reward tile's own result text, in the same order as _daysRewards.
            _daysRewardsValue = _daysRewards.Select(r => r.FindById<TextRendererNode>("result")).ToArray();

            _keys = node.FindByPattern<Node>("key_{0}", MaxKeysCount);

            _timerNode = node.FindById<Node>("timer");
            _timerDigits = _timerNode.FindByPattern<TextRendererNode>("timer_{0}", TimerDigitsCount);

            _keysCountNode = node.FindById<Node>("keys");
            _doneBadge = node.FindById<Node>("done_daily");

            _okBtn = node.FindById<ButtonNode>("okBtn");

            _rewardPicture = node.FindById<Node>("resultPicture");
            _rewardValue = node.FindById<TextRendererNode>("dalyCoins");

            _okBtn.Clicked += OnOkBtnClicked;
        }

        protected override void DeinitializeControls(Node node)
        {
            base.DeinitializeControls(node);
            _okBtn.Clicked -= OnOkBtnClicked;
        }

        protected virtual void OnOkBtnClicked()
        {
            CloseBtnClicked();
            FireClose();
        }

        public void InitRewards(PrizeModel[] prizes)
        {
            // Tiles beyond the prize list keep their existing text, and prizes beyond the tiles
            // are ignored.
            for (var i = 0; i < _daysRewardsValue.Length; ++i)
            {
                if (i < prizes.Length)
                    _daysRewardsValue[i].EditedLine.Text = prizes[i].Value.ToString();
            }
        }

        public void SetRewardValue(int value, bool isCoins)
        {
            _rewardPicture.StateMachine.SendEvent(new ParamEvent<string>(isCoins ? "coins" : "gems"));
            _rewardValue.EditedLine.Text = value.ToString();
        }

        /// <summary>
        /// Fills the six large digits from the time's hours, minutes and seconds. It then writes a
        /// countdown on each later day's tile, each one day longer than the one before. Example: a
        /// time of 2:30:00 with today at index 2 writes 02:30:00 on tile 3, 26:30:00 on tile 4, and
        /// so on to the last tile.
        /// </summary>
        public void SetTimerValue(TimeSpan time)
        {
            IList<string> digits = time.GetDigits();
            for (var i = 0; i < TimerDigitsCount; ++i)
            {
                _timerDigits[i].EditedLine.Text = digits[i];
            }

            var currentTime = time;
            for (var i = _currentDayNumber + 1; i < _daysTimersValue.Length; ++i)
            {
                // Uses TotalHours rather than Hours, so values beyond a day are not wrapped.
                _daysTimersValue[i].EditedLine.Text = string.Format(TimeFormat, (int)currentTime.TotalHours, currentTime.Minutes, currentTime.Seconds);
                currentTime += TimeSpan.FromDays(1);
            }
        }

        public void SetViewState(int dayNumber, int allKeysCount, int collectedKeysCount)
        {
            SetDayNumber(dayNumber);
            SetKeys(allKeysCount, collectedKeysCount);
        }

        /// <summary>
        /// Earlier tiles get the Red state, later ones Gray and today's tile Green, each sent as
        /// its description.
        /// </summary>
        private void SetDayNumber(int dayNumber)
        {
            _currentDayNumber = dayNumber - 1;
            for (var rewardNumber = 0; rewardNumber < _daysRewards.Length; ++rewardNumber)
            {
                if (rewardNumber < _currentDayNumber)
                    SetRewardState(rewardNumber, RewardState.Red);
                else if (rewardNumber > _currentDayNumber)
                    SetRewardState(rewardNumber, RewardState.Gray);
                else if (rewardNumber == _currentDayNumber)
                    SetRewardState(rewardNumber, RewardState.Green);
            }
        }

        private void SetKeys(int allKeysCount, int collectedKeysCount)
        {
            _keysCountNode.StateMachine.SendEvent(new ParamEvent<string>(allKeysCount.ToString()));
            EnableKeys(collectedKeysCount);

            // A finished day hands the Green state to the next tile and swaps the timer for the
            // result display. On the last day the next index is past the end, and SetRewardState
            // skips it.
            if (allKeysCount == collectedKeysCount)
            {
                _doneBadge.StateMachine.SendEvent(new ParamEvent<string>("done"));
                _timerNode.StateMachine.SendEvent(new ParamEvent<string>("result"));
                SetRewardState(_currentDayNumber, RewardState.Red);
                SetRewardState(_currentDayNumber + 1, RewardState.Green);
            }
            else
            {
                _doneBadge.StateMachine.SendEvent(new ParamEvent<string>("empty"));
                _timerNode.StateMachine.SendEvent(new ParamEvent<string>("timer"));
                SetRewardState(_currentDayNumber, RewardState.Green);
                // Today's own countdown text is blanked while keys are still missing.
                _daysTimersValue[_currentDayNumber].EditedLine.Text = string.Empty;
            }
        }

        /// <summary>
        /// The first count keys are enabled and the rest disabled; a count of 0 disables all of
        /// them, and a count of five or more enables all.
        /// </summary>
        private void EnableKeys(int count)
        {
            for (var i = 0; i < _keys.Length; ++i)
            {
                _keys[i].StateMachine.SendEvent(new ParamEvent<string>(i < count ? "enabled" : "disabled"));
            }
        }

        private void SetRewardState(int rewardNumber, RewardState state)
        {
            // Indexes past the last tile are skipped.
            if (rewardNumber < _daysRewards.Length)
            {
                _daysRewards[rewardNumber].StateMachine.SendEvent(new ParamEvent<string>(state.GetDescription()));
            }
        }
    }
}
