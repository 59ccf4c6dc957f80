using System;

namespace Pulse
{
	/// <summary>
	/// Base of a framework pass. Changes to PassOrder or Active raise events so PassesCollection
	/// can re-sort.
	/// </summary>
	public abstract class AbstractPass
	{
		private bool _active;
		private int _order;
		public PassMode Mode;

		protected AbstractPass()
		{
			Active = true;
		}

		public abstract void Do(GameTime time);
		public event Action OrderChanged;
		public event Action ActiveChanged;

		public int PassOrder
		{
			get { return _order; }
			set
			{
				// Events fire only on a real change, so setting the same value does not force a
				// re-sort.
				if (_order != value)
				{
					_order = value;
					if (OrderChanged != null)
						OrderChanged();
				}
			}
		}

		public bool Active
		{
			get { return _active; }
			set
			{
				if (_active != value)
				{
					_active = value;
					if (ActiveChanged != null)
						ActiveChanged();
				}
			}
		}
	}
}
