/*
 * A list shared between threads: Add, TryRemove and Items each take a lock on the inner list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BelviRen.Notifications {
    public class MessageQueue<T> {
        private readonly List<T> _innerList;

        public MessageQueue() {
            _innerList = new List<T>();
        }

        public void Add(T item) {
            lock (_innerList) {
                _innerList.Add(item);
            }
        }

        /// <summary>
        /// Removes only the first equal item and returns false when none matches.
        /// </summary>
        public bool TryRemove(T item) {
            lock (_innerList) {
                return _innerList.Remove(item);
            }
        }

        /// <summary>
        /// Returns a copied snapshot, so later Add or TryRemove calls do not change a collection
        /// already handed out.
        /// </summary>
        public IReadOnlyCollection<T> Items {
            get {
                lock (_innerList) {
                    var array = new T[_innerList.Count];
                    _innerList.CopyTo(array);
                    return new ReadOnlyCollection<T>(array);
                }
            }
        }
    }
}
