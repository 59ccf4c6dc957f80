/*
 * Keep a cached, sorted array of the active members (or, for drawables, the visible members) of a
 * ComponentCollection. Each view subscribes to the collection's add and remove events and to every
 * member's state and order change events. Those handlers only set a dirty flag, and the Components
 * getter rebuilds the array on its next read. The same array is reused across rebuilds, so callers
 * must read only its first Count entries, and its contents change after the next rebuild.
 */
namespace Pulse
{
    #region Using Directives

    using System;

    #endregion

    public class UpdateableCollection<T> where T : class, IUpdateable
    {
        #region Fields

        private readonly UpdateableComparer<T> _comparer = new UpdateableComparer<T>();
        /// <summary>
        /// A shared zero-length array stands in until the first rebuild needs real slots.
        /// </summary>
        private readonly T[] _empty = new T[0];
        private readonly ComponentCollection<T> _collection;
        private T[] _sorted;
        private int _count;
        private bool _collectionChanged;

        #endregion

        #region Constructors

        /// <summary>
        /// Current members are subscribed by hand because ComponentAdded fires only for later
        /// additions. The flag ensures the first read builds the array even when the collection is
        /// empty.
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

        #endregion

        #region Event Handlers

        /// <summary>
        /// Unsubscribing stops a removed component from marking this view stale. The remove mode is
        /// not used here.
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

        /// <summary>
        /// A change to Active or UpdateOrder only marks the cache stale, and sorting waits until
        /// Components is next read.
        /// </summary>
        private void OnComponentStateChanged(IUpdateable component)
        {
            _collectionChanged = true;
        }

        #endregion

        #region Properties

        public Components<T> Components
        {
            get
            {
                if (_collectionChanged)
                {
                    _collectionChanged = false;

                    int newCount = 0;
                    var list = _collection.All;
                    if (list.Count > 0)
                    {
                        // Capacity is doubled relative to the member count so small growth does
                        // not reallocate every time: with 3 members and the empty array, 6 slots
                        // are made. Old contents are not copied because every slot is refilled
                        // below.
                        if (_sorted.Length < list.Count)
                        {
                            _sorted = new T[list.Count*2];
                        }

                        for (var i = 0; i < list.Count; i++)
                        {
                            var comp = list[i];
                            if (comp.Active)
                            {
                                _sorted[newCount++] = comp;
                            }
                        }

                        if (newCount > 1)
                        {
                            // Only the filled prefix is sorted. Array.Sort is not stable, so
                            // components with equal UpdateOrder can come out in either order.
                            Array.Sort(_sorted, 0, newCount, _comparer);
                        }
                    }

                    // Slots that held components in the last build but lie beyond the new count
                    // are nulled, so the array stops referencing them. For example, if the count
                    // drops from 5 to 3, slots 4 and 3 are cleared.
                    while (_count > newCount)
                    {
                        _sorted[--_count] = null;
                    }

                    _count = newCount;
                }

                // The internal array itself is returned, not a copy.
                return new Components<T> {Collection = _sorted, Count = _count};
            }
        }
        #endregion
    }

    /// <summary>
    /// Same scheme as UpdateableCollection, but it keeps only Visible members, orders them by
    /// DrawOrder, and refreshes on VisibleChanged and DrawOrderChanged.
    /// </summary>
    public class DrawableCollection<T> where T : class, IDrawable
    {
        #region Fields

        private readonly DrawableComparer<T> _comparer = new DrawableComparer<T>();
        private readonly ComponentCollection<T> _collection;
        private readonly T[] _empty = new T[0];
        private T[] _sorted;
        private int _count;
        private bool _collectionChanged;

        #endregion

        #region Constructors

        /// <summary>
        /// Existing members are subscribed by hand, and the flag forces a first build even for an
        /// empty collection.
        /// </summary>
        public DrawableCollection(ComponentCollection<T> collection)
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

        #endregion

        #region Event Handlers

        /// <summary>
        /// Unsubscribing stops a removed component from marking this view stale. The remove mode is
        /// not used here.
        /// </summary>
        private void CollectionComponentRemoved(T arg1, ComponentRemoveMode arg2)
        {
            arg1.VisibleChanged -= OnComponentStateChanged;
            arg1.DrawOrderChanged -= OnComponentStateChanged;
            _collectionChanged = true;
        }

        private void CollectionComponentAdded(T obj)
        {
            obj.VisibleChanged += OnComponentStateChanged;
            obj.DrawOrderChanged += OnComponentStateChanged;
            _collectionChanged = true;
        }

        private void OnComponentStateChanged(IDrawable component)
        {
            _collectionChanged = true;
        }

        #endregion

        #region Properties

        public Components<T> Components
        {
            get
            {
                if (_collectionChanged)
                {
                    _collectionChanged = false;

                    int newCount = 0;
                    var list = _collection.All;
                    if (list.Count > 0)
                    {
                        if (_sorted.Length < list.Count)
                        {
                            // Doubling the member count leaves room for growth, and the old
                            // contents need no copy since all slots are refilled.
                            _sorted = new T[list.Count*2];
                        }

                        for (int i = 0; i < list.Count; i++)
                        {
                            var comp = list[i];
                            if (comp.Visible)
                            {
                                _sorted[newCount++] = comp;
                            }
                        }

                        if (newCount > 1)
                        {
                            // Equal DrawOrder values have no guaranteed relative order because
                            // Array.Sort is not stable.
                            Array.Sort(_sorted, 0, newCount, _comparer);
                        }
                    }

                    // Stale references past the new count are cleared so removed or hidden
                    // components are not kept alive by the array.
                    while (_count > newCount)
                    {
                        _sorted[--_count] = null;
                    }

                    _count = newCount;
                }

                return new Components<T> {Collection = _sorted, Count = _count};
            }
        }

        #endregion
    }
}
