using System;
using System.Collections.Generic;

namespace Pulse
{
    /// <summary>
    /// A set kept as an array for fast walking: Array holds exactly the items, in the order they
    /// were added, and is rebuilt only after a change.
    /// </summary>
    public class SetArray<T> : IArrayHolder<T>
    {
        readonly List<T> _items = new List<T>();
        readonly HashSet<T> _set = new HashSet<T>();
        T[] _array = new T[0];
        bool _changed;

        /// <summary>
        /// Returns false when the item is already there.
        /// </summary>
        public bool Add(T item)
        {
            if (!_set.Add(item))
                return false;
            _items.Add(item);
            _changed = true;
            return true;
        }

        public bool Remove(T item)
        {
            if (!_set.Remove(item))
                return false;
            _items.Remove(item);
            _changed = true;
            return true;
        }

        public bool Contains(T item)
        {
            return _set.Contains(item);
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public T[] Array
        {
            get
            {
                if (_changed)
                {
                    _array = _items.ToArray();
                    _changed = false;
                }
                return _array;
            }
        }
    }
}
