/*
 * Keeps a sorted array of the visible items of a ComponentCollection and rebuilds it only when
 * needed. The constructor and the add handler subscribe to each item's VisibleChanged and
 * DrawOrderChanged events. Adds, removes and those events only set a dirty flag, and the
 * Components getter rebuilds the array on its next read. The returned wrapper shares the internal
 * array, so only its first Count entries are meaningful.
 */
using System;

namespace Pulse.Components
{
	public class DrawableCollection<T> where T : class, IDrawable
	{
		readonly ComponentCollection<T> _collection;
		/// <summary>
		/// Shared zero-length array, so _sorted is never null before the first rebuild.
		/// </summary>
		readonly T[] _empty = new T[0];
		readonly DrawableComparer<T> _comparer = new DrawableComparer<T>();

		T[] _sorted;
		int _count;
		bool _collectionChanged;

		/// <summary>
		/// Creates new instance of the DrawableCollection
		/// </summary>
		/// <param name="collection">The collection</param>
		public DrawableCollection(ComponentCollection<T> collection)
		{
			_sorted = _empty;
			_collection = collection;
			_collection.ComponentAdded += CollectionComponentAdded;
			_collection.ComponentRemoved += CollectionComponentRemoved;
			var existing = _collection.All;
			for (int i = 0; i < existing.Count; i++)
			{
				CollectionComponentAdded(existing[i]);
			}
			_collectionChanged = true;
		}

		void CollectionComponentRemoved(T arg1, ComponentRemoveMode arg2)
		{
			arg1.VisibleChanged -= OnComponentStateChanged;
			arg1.DrawOrderChanged -= OnComponentStateChanged;

			_collectionChanged = true;
		}

		void CollectionComponentAdded(T obj)
		{
			obj.VisibleChanged += OnComponentStateChanged;
			obj.DrawOrderChanged += OnComponentStateChanged;

			_collectionChanged = true;
		}

		void OnComponentStateChanged(IDrawable component)
		{
			_collectionChanged	= true;
		}
		
		
		/// <summary>
		/// Gets sorted drawable elements from collection
		/// </summary>
		public Components<T> Components
		{
			get
			{
				if (_collectionChanged)
				{
					_collectionChanged = false;
					int count = 0;
					var list = _collection.All;
					if (list.Count > 0)
					{
						// resize internal array
						if (_sorted.Length < list.Count)
						{
							// The new size comes from the total item count, not the visible count,
							// and is doubled; for example, 5 items and a length-0 array give a new
							// array of length 10.
							_sorted = new T[list.Count * 2];
						}

						// fill array with visible objects from collection
						for (int i = 0; i < list.Count; i++)
						{
							var component = list[i];
							if (component.Visible)
							{
								_sorted[count++] = component;
							}
						}

						// sort array
						if (count > 1)
						{
							// Only the first count slots are sorted with _comparer; zero or one
							// visible item needs no sort.
							Array.Sort(_sorted, 0, count, _comparer);
						}
					}

					// remove old references
					while (_count > count)
					{
						// Clears slots beyond the new count so dropped items are not kept alive;
						// for example, going from 4 visible items to 2 nulls slots 3 and 2.
						_sorted[--_count] = null;
					}

					// set new count
					_count = count;
				}

				// return array wrapper
				return new Components<T>() {Collection = _sorted, Count = _count};
			}
		}
	}
}
