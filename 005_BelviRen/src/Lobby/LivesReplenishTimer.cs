/*
 * Shows either the lives count or a refill countdown on a node, switching between them by sending
 * "count" or "timer" to the node's state machine. Create must be called before the other methods,
 * and Update refreshes the text on each call. The countdown is LiveReplenishTime minutes minus the
 * UTC time elapsed since LastLiveReplenishTime, and when it runs out, AddLives is called with
 * MaxLives.
 */
using System;
using Pulse;
using Pulse.Events;
using Pulse.Scene;
using Pulse.Utils;
using BelviRen.Lobby.Exchange;
using BelviRen.Social.Services;
using BelviRen.Utils;

namespace BelviRen.Lobby
{
	internal class LivesReplenishTimer
	{
		public LivesReplenishTimer()
		{

		}

		public void Create(Node node, IUserInfoHolder userInfoHolder, CurrenciesConfig currenciesConfig)
		{
			_textNode = node.FindById<TextRendererNode>("lives");
			_node = node;
			_userInfoHolder = userInfoHolder;
			_currenciesConfig = currenciesConfig;
		}

		public void Start()
		{
			var now = DateTime.UtcNow;
			var timeWithoutLives = now - _userInfoHolder.Profile.LastLiveReplenishTime;
			// With LiveReplenishTime 30 and 12 minutes elapsed, 18 minutes are left.
			var timeLeft = TimeSpan.FromMinutes(_currenciesConfig.LiveReplenishTime) -
						   TimeSpan.FromMilliseconds(timeWithoutLives.TotalMilliseconds);
			// The refill happens here only when the time has run out and no lives remain; in every
			// other case, including when lives remain, the display switches to the timer.
			if (timeLeft <= TimeSpan.Zero && _userInfoHolder.Profile.Lives <= 0)
			{
				_userInfoHolder.Profile.AddLives(_currenciesConfig.MaxLives, true);
			}
			else
			{
				SetTimerState(TimerState.Timer);
			}
		}

		public void UpdateTimerValue()
		{
		    // Resetting this to now restarts the countdown from the full period.
		    _userInfoHolder.Profile.LastLiveReplenishTime = DateTime.UtcNow;
		}

		public void Stop()
		{
			SetTimerState(TimerState.LivesCount);
		}

		/// <summary>
		/// Indexed by the TimerState value, so the order here must match the enum: LivesCount 0 is
		/// "count" and Timer 1 is "timer".
		/// </summary>
		private static readonly string[] TimerStates =
		{
			"count", "timer"
		};
		private TimerState _timerState;

		private enum TimerState
		{
			LivesCount = 0,
			Timer = 1
		};

		private void SetTimerState(TimerState state)
		{
			_node.StateMachine.SendEvent(new ParamEvent<string>(TimerStates[(int)state]));
			_timerState = state;
		}

		public void Update(GameTime time)
		{
			if (_timerState == TimerState.Timer)
			{
				var now = DateTime.UtcNow;
				var timeWithoutLives = now - _userInfoHolder.Profile.LastLiveReplenishTime;
				var timeLeft = TimeSpan.FromMinutes(_currenciesConfig.LiveReplenishTime) -
				               TimeSpan.FromMilliseconds(timeWithoutLives.TotalMilliseconds);
				if (timeLeft > TimeSpan.Zero)
				{
					// The format shows minutes and seconds, so 4 minutes 7 seconds appears as
					// 04:07.
					_textNode.EditedLine.Text = timeLeft.ToString("mm\\:ss");
				}
				else
				{
                    // The timestamp is reset before the lives are added, so the next frame counts
                    // down a fresh period instead of refilling again.
                    UpdateTimerValue();
					_userInfoHolder.Profile.AddLives(_currenciesConfig.MaxLives, true);
				}
			}
			else
			{
				// In the count state, the text shows the current lives on every update.
				_textNode.EditedLine.Text = _userInfoHolder.Profile.Lives.ToCommaSeparatedString();
			}
		}

		private TextRendererNode _textNode;
		private Node _node;
		private CurrenciesConfig _currenciesConfig;
		private IUserInfoHolder _userInfoHolder;
	}
}
