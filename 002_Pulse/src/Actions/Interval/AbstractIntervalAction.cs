using System;

namespace Pulse.Actions.Interval
{
	/// <summary>
	/// An action that lasts Duration milliseconds. Each step turns the time run so far into
	/// progress from 0 to 1 and hands it to Update; a zero duration completes on the first step.
	/// </summary>
	public abstract class AbstractIntervalAction : AbstractAction
	{
		internal int _duration;
		protected float Elapsed;

		/// <summary>
		/// Fires on Begin, before the first update.
		/// </summary>
		public event Action Beginning;

		public int Duration
		{
			get { return _duration; }
			set { _duration = value; }
		}

		public AbstractIntervalAction WithDuration(int duration)
		{
			_duration = duration;
			return this;
		}

		protected override void OnBegin()
		{
			Elapsed = 0;
			if (Beginning != null)
				Beginning();
		}

		protected override bool Update(float elapsedtime, float lastupdatetime)
		{
			Elapsed = elapsedtime;
			var progress = _duration > 0 ? Math.Min(Elapsed / _duration, 1f) : 1f;
			Update(progress);
			return Elapsed >= _duration;
		}

		protected override void OnEnd()
		{
			Elapsed = _duration;
			Update(1f);
		}

		/// <summary>
		/// Time left until the action runs out.
		/// </summary>
		internal virtual float Remaining
		{
			get { return Math.Max(_duration - Elapsed, 0f); }
		}

		protected abstract void Update(float progress);
	}
}
