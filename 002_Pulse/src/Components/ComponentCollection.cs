/*
 * Keeps a list of non-null components and raises events as they are added or removed, so views
 * such as UpdateableCollection can track membership.
 */
using System;
using System.Collections.Generic;

namespace Pulse.Components
{
	public class ComponentCollection<T>
		where T : class
	{
		private readonly List<T> _all;

		public ComponentCollection(int capacity = 0)
		{
			_all = new List<T>(capacity);
		}

		public event Action<T> ComponentAdded;

		public event Action<T, ComponentRemoveMode> ComponentRemoved;

		public void Add(T component)
		{
			if (component != null)
			{
				_all.Add(component);
				if (ComponentAdded != null)
				{
					ComponentAdded(component);
				}
			}
		}

		/// <summary>
		/// The event fires only when the component was actually in the list; if it was added twice,
		/// one call removes one entry.
		/// </summary>
		public void Remove(T component, ComponentRemoveMode mode = ComponentRemoveMode.Deinitialize)
		{
			if (component != null && _all.Remove(component) && ComponentRemoved != null)
			{
				ComponentRemoved(component, mode);
			}
		}

		/// <summary>
		/// Removes from the front one at a time, so each handler runs after its component is
		/// already gone. With no listeners, the list is just cleared.
		/// </summary>
		public void RemoveAll(ComponentRemoveMode mode = ComponentRemoveMode.Deinitialize)
		{
			if (ComponentRemoved != null)
			{
				while (_all.Count > 0)
				{
					var component = _all[0];
					_all.Remove(component);
					ComponentRemoved(component, mode);
				}
			}
			else
			{
				_all.Clear();
			}
		}

		/// <summary>
		/// A live read-only view of the backing list, not a copy.
		/// </summary>
		public IReadOnlyList<T> All
		{
			get
			{
				return _all;
			}
		}
	}
}
