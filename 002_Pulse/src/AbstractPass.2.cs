using System.Collections.Generic;

namespace Pulse
{
	/// <summary>
	/// This is an abstract base class for arbitrary framework pass.
	/// </summary>
	public abstract class AbstractPass<T> : AbstractPass where T : class
	{
		/// <summary>
		/// A pass that works over a list of items. Null items are ignored on Add and Remove.
		/// </summary>
		protected List<T> ItemsInternal;

		protected AbstractPass(int capacity)
		{
			ItemsInternal = new List<T>(capacity);
		}

		public void Add(T item)
		{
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

			// CleanHistory passes drop all items after each run, so items must be added again
			// every frame.
			if (Mode == PassMode.CleanHistory && ItemsInternal.Count > 0)
				ItemsInternal.Clear();
		}

		protected abstract void DoPass(GameTime time);

		protected IReadOnlyList<T> Items { get { return ItemsInternal; } }
	}
}
