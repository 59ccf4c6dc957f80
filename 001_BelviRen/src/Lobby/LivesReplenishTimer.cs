/*
 * Drives a lives display that shows either the current lives count or a mm:ss countdown to the
 * next refill, switching the node between its "count" and "timer" states. Create must be called
 * first to bind the node and configs. Start and Stop switch modes, and Update runs every frame.
 * The countdown is measured in UTC from the profile's LastLiveReplenishTime against a period of
 * LiveReplenishTime minutes. When it runs out, the profile receives MaxLives lives and the start
 * time is reset.
 */
using System;
using Pulse;
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Lobby.Exchange;
using BelviRen.Social.Services;
using BelviRen.Utils;

namespace BelviRen.Lobby
{
    internal class LivesReplenishTimer
    {
        private enum TimerState
        {
            LivesCount,
            Timer
        }

        /// <summary>
        /// Stays LivesCount until Start or Stop changes it.
        /// </summary>
        private TimerState _timerState;
        /// <summary>
        /// Indexed by TimerState, so the entry order must follow the enum: LivesCount maps to
        /// "count" and Timer to "timer".
        /// </summary>
        private static readonly String[] TimerStates = new String[] { "count", "timer" };
        private Node _node;
        private CurrenciesConfig _currenciesConfig;
        private TextRendererNode _textNode;
        private IUserInfoHolder _userInfoHolder;

        public void Create(Node node, IUserInfoHolder userInfoHolder, CurrenciesConfig currenciesConfig)
        {
            _textNode = node.FindById<TextRendererNode>("lives");
            _node = node;
            _userInfoHolder = userInfoHolder;
            _currenciesConfig = currenciesConfig;
        }

        public void Start()
        {
            var dt = DateTime.UtcNow;
            var timeFormTimer = dt - _userInfoHolder.Profile.LastLiveReplenishTime;
            var time = TimeSpan.FromMinutes(_currenciesConfig.LiveReplenishTime);
            // Remaining time equals the period minus the elapsed time. With a 30-minute period and
            // a last refill 12.5 minutes ago, 17.5 minutes remain.
            var result = time - TimeSpan.FromMilliseconds(timeFormTimer.TotalMilliseconds);
            // Only an expired period with no lives left refills at once. The method then returns
            // and leaves the display in its current mode.
            if (result <= TimeSpan.Zero && _userInfoHolder.Profile.Lives <= 0)
            {
                _userInfoHolder.Profile.AddLives(_currenciesConfig.MaxLives);
                return;
            }
            SetTimerState(TimerState.Timer);
        }

        public void UpdateTimerValue()
        {
            _userInfoHolder.Profile.LastLiveReplenishTime = DateTime.UtcNow;          
        }

        public void Stop()
        {
            SetTimerState(TimerState.LivesCount);          
        }

        private void SetTimerState(TimerState state)
        {
            _node.StateMachine.SendEvent(new ParamEvent<String>(TimerStates[(Int32) state]));
            _timerState = state;
        }

        public void Update(GameTime time)
        {
            if(_timerState == TimerState.Timer)
            {
                var dt = DateTime.UtcNow;
                var timeFormTimer = dt - _userInfoHolder.Profile.LastLiveReplenishTime;
                var time1 = TimeSpan.FromMinutes(_currenciesConfig.LiveReplenishTime);
                var result = time1 - TimeSpan.FromMilliseconds(timeFormTimer.TotalMilliseconds);
                if (result > TimeSpan.Zero)
                {
                    // The mm specifier shows only the minutes part, so 90 minutes left would read
                    // 30:00.
                    _textNode.EditedLine.Text = result.ToString("mm\\:ss");
                }
                else
                {
                    // Resetting the start time restarts the countdown while the state stays Timer,
                    // so refills repeat every period as long as timer mode is on.
                    UpdateTimerValue();
                    _userInfoHolder.Profile.AddLives(_currenciesConfig.MaxLives);

                }
            }
            else

            {
                // In count mode the text shows the profile's lives on every frame.
                _textNode.EditedLine.Text = _userInfoHolder.Profile.Lives.ToCommaSeparatedString();
            }
        }
    }
}
