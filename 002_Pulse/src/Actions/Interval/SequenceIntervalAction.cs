using System;
using System.Collections.Generic;
using System.Linq;

namespace Pulse.Actions.Interval
{
	/// <summary>
	/// Runs its actions one after another; time left over when one finishes goes on to the next.
	/// Its duration is the sum of theirs.
	/// </summary>
	public class SequenceIntervalAction : AbstractIntervalAction
	{
		readonly AbstractIntervalAction[] _actions;
		int _current;
		bool _currentBegun;

		public SequenceIntervalAction(IEnumerable<AbstractIntervalAction> actions)
		{
			_actions = actions.ToArray();
			foreach (var action in _actions)
				Duration += action.Duration;
		}

		protected override void OnBegin()
		{
			base.OnBegin();
			_current = 0;
			_currentBegun = false;
		}

		protected override bool Update(float elapsedtime, float lastupdatetime)
		{
			Elapsed = elapsedtime;
			while (_current < _actions.Length)
			{
				var action = _actions[_current];
				if (!_currentBegun)
				{
					action.Begin();
					_currentBegun = true;
				}
				var remaining = action.Remaining;
				if (!action.Step(lastupdatetime))
					return false;
				lastupdatetime = Math.Max(lastupdatetime - remaining, 0f);
				_current++;
				_currentBegun = false;
			}
			return true;
		}

		/// <summary>
		/// Brings every action not yet finished to its end, in order.
		/// </summary>
		protected override void OnEnd()
		{
			for (; _current < _actions.Length; _current++)
			{
				if (!_currentBegun)
					_actions[_current].Begin();
				_actions[_current].End();
				_currentBegun = false;
			}
		}

		protected override void Update(float progress)
		{
		}
	}
}
