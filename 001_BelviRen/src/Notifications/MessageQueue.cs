/*
 * A list with a lock that Add, TryRemove and Items all take on the same inner list, so these calls
 * do not run at the same time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BelviRen.Notifications
{
    public class MessageQueue<T>
    {
        private readonly List<T> _innerList;

        public MessageQueue()
        {
            _innerList = new List<T>();
        }

        public void Add(T item)
        {
            lock (_innerList)
            {
                _innerList.Add(item);
            }
        }

        public bool TryRemove(T item)
        {
            lock (_innerList)
            {
                // Removes the first equal item and returns false if none is present.
                return _innerList.Remove(item);
            }
        }

        public IReadOnlyCollection<T> Items
        {
            get
            {
                lock (_innerList)
                {
                    // Items returns a copy made under the lock, in insertion order, so later Add
                    // or TryRemove calls do not change it.
                    var itemsCopy = new T[_innerList.Count];
                    _innerList.CopyTo(itemsCopy);
                    return new ReadOnlyCollection<T>(itemsCopy);
                }
            }
        }
    }
}
