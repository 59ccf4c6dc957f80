/*
 * Keeps a cached array of the active components of a ComponentCollection, sorted by ascending
 * UpdateOrder. Membership changes and each component's ActiveChanged or UpdateOrderChanged events
 * only set a dirty flag. The Components getter rebuilds the array on the first read after a
 * change.
 */
using System;
using System.Collections.Generic;

namespace Pulse.Components
{
	internal class UpdateableComparer<T> : IComparer<T>
		where T : IUpdateable
	{
		public UpdateableComparer()
		{
		}

		/// <summary>
		/// The difference sorts ascending; Array.Sort isn't stable, so components with equal orders
		/// may swap between rebuilds.
		/// </summary>
		public int Compare(T x, T y)
		{
			return x.UpdateOrder - y.UpdateOrder;
		}
	}

	public class UpdateableCollection<T>
		where T : class, IUpdateable
	{
		private readonly UpdateableComparer<T> _comparer = new UpdateableComparer<T>();
		private readonly ComponentCollection<T> _collection;
		/// <summary>
		/// May be longer than _count; slots past _count are kept null so removed components aren't
		/// held.
		/// </summary>
		private T[] _sorted;
		private int _count;

		private bool _collectionChanged;

		private readonly T[] _empty = new T[0];

		/// <summary>
		/// Subscribes to components already present so their state changes also mark the cache
		/// dirty.
		/// </summary>
		public UpdateableCollection(ComponentCollection<T> collection)
		{
			_sorted = _empty;
			_collection = collection;
			_collection.ComponentAdded += CollectionComponentAdded;
			_collection.ComponentRemoved += CollectionComponentRemoved;
			var existing = _collection.All;
			for (var i = 0; i < existing.Count; i++)
			{
				CollectionComponentAdded(existing[i]);
			}

			_collectionChanged = true;
		}

		/// <summary>
		/// Unsubscribes so a removed component's later events no longer mark this view dirty.
		/// </summary>
		private void CollectionComponentRemoved(T arg1, ComponentRemoveMode arg2)
		{
			arg1.ActiveChanged -= OnComponentStateChanged;
			arg1.UpdateOrderChanged -= OnComponentStateChanged;
			_collectionChanged = true;
		}

		private void CollectionComponentAdded(T obj)
		{
			obj.ActiveChanged += OnComponentStateChanged;
			obj.UpdateOrderChanged += OnComponentStateChanged;
			_collectionChanged = true;
		}

		private void OnComponentStateChanged(IUpdateable component)
		{
			_collectionChanged = true;
		}

		public Components<T> Components
		{
			get
			{
				if (_collectionChanged)
				{
					_collectionChanged = false;

					var newCount = 0;
					var all = _collection.All;
					if (all.Count > 0)
					{
						// Grows to twice the total count, so 5 components give 10 slots and a few
						// additions don't reallocate.
						if (_sorted.Length < all.Count)
						{
							_sorted = new T[all.Count * 2];
						}

						for (var i = 0; i < all.Count; i++)
						{
							var component = all[i];
							if (component.Active)
							{
								_sorted[newCount++] = component;
							}
						}

						if (newCount > 1)
						{
							System.Array.Sort(_sorted, 0, newCount, _comparer);
						}
					}

					// Clears the slots between the old and new counts; shrinking from 4 active to
					// 2 nulls indexes 3 and 2.
					while (_count > newCount)
					{
						_sorted[--_count] = null;
					}
					_count = newCount;
				}

				// Hands out the shared array with a count, so callers must read only the first
				// Count entries, and a later rebuild overwrites it in place.
				return new Components<T>
				{
					Collection = _sorted,
					Count = _count
				};
			}
		}
	}
}
