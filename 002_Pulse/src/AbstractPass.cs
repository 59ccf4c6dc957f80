/*
 * Defines passes that can be switched on and off and ordered, raising OrderChanged or
 * ActiveChanged only when a value really changes. The generic variant holds items added with Add,
 * runs DoPass over them on each Do, and in CleanHistory mode then empties the list, so it only
 * holds items added since the previous Do.
 */
using System;
using System.Collections.Generic;

namespace Pulse
{
	public abstract class AbstractPass
	{
		private bool _active;
		private int _order;
		public PassMode Mode;

		protected AbstractPass()
		{
			// _active starts false, so this goes through the setter, but no handler can be
			// attached yet, so the pass just starts active.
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
				// Setting the same order again raises nothing, so listeners such as
				// PassesCollection do not rebuild needlessly.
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

	/// <summary>
	/// This is an abstract base class for arbitrary framework pass.
	/// </summary>
	public abstract class AbstractPass<T> : AbstractPass where T : class
	{
		protected List<T> ItemsInternal;

		protected AbstractPass(int capacity)
		{
			ItemsInternal = new List<T>(capacity);
		}

		public void Add(T item)
		{
			// Null items are ignored silently.
			if (item == null)
				return;
			ItemsInternal.Add(item);
		}

		public void Remove(T item)
		{
			if (item == null)
				return;
			ItemsInternal.Remove(item);
		}

		public override void Do(GameTime time)
		{
			DoPass(time);

			// Clearing comes after DoPass, so the items added for this frame are still processed
			// once.
			if (Mode == PassMode.CleanHistory && ItemsInternal.Count > 0)
				ItemsInternal.Clear();
		}

		protected abstract void DoPass(GameTime time);

		protected IReadOnlyList<T> Items { get { return ItemsInternal; } }
	}
}
