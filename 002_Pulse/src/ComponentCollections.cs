/*
 * Keeps a list of components and raises events when one is added or removed, so that other classes
 * can follow the list's membership. The two comparers order components by UpdateOrder or DrawOrder
 * for sorting. Components<T> carries an array together with the number of its slots in use.
 */
namespace Pulse
{
    #region Using Directives

    using System;
    using System.Collections.Generic;

    #endregion

    internal class UpdateableComparer<T> : IComparer<T> where T : IUpdateable
    {
        public int Compare(T x, T y)
        {
            // A negative result puts x first: orders 1 and 5 give -4, so the component with order
            // 1 sorts earlier.
            return x.UpdateOrder - y.UpdateOrder;
        }
    }

    internal class DrawableComparer<T> : IComparer<T> where T : IDrawable
    {
        public int Compare(T x, T y)
        {
            return x.DrawOrder - y.DrawOrder;
        }
    }

    public class ComponentCollection<T> where T : class
    {
        #region Fields

        private readonly List<T> _all;

        #endregion

        #region Events

        public event Action<T> ComponentAdded;

        public event Action<T, ComponentRemoveMode> ComponentRemoved;

        #endregion

        #region Properties

        public IReadOnlyList<T> All
        {
            get { return _all; }
        }
        #endregion

        #region Constructors

        public ComponentCollection()
        {
            _all = new List<T>();
        }

        public ComponentCollection(int capacity)
        {
            _all = new List<T>(capacity);
        }

        #endregion

        #region Methods

        /// <summary>
        /// A null component is ignored and raises no event. Duplicates are not checked, so the same
        /// component can be added twice and raise ComponentAdded each time.
        /// </summary>
        public void Add(T component)
        {
            if (component == null)
            {
                return;
            }

            _all.Add(component);

            // The handler is read into a local first, so a listener removed between the null check
            // and the call cannot cause a null invocation.
            var evt = ComponentAdded;
            if (evt != null)
            {
                evt(component);
            }
        }

        public void Remove(T component, ComponentRemoveMode mode = ComponentRemoveMode.Deinitialize)
        {
            if (component == null)
            {
                return;
            }

            // The event fires only when the component was actually in the list. List.Remove
            // removes just the first occurrence of a duplicate.
            if (!_all.Remove(component))
            {
                return;
            }

            var evt = ComponentRemoved;
            if (evt != null)
            {
                evt(component, mode);
            }
        }

        /// <summary>
        /// With listeners, components are taken from the front one at a time, and each removal is
        /// raised with the given mode after the component has left the list. With no listeners, the
        /// list is just cleared.
        /// </summary>
        public void RemoveAll(ComponentRemoveMode mode = ComponentRemoveMode.Deinitialize)
        {
            var evt = ComponentRemoved;
            if (evt != null)
            {
                while (_all.Count > 0)
                {
                    var comp = _all[0];
                    _all.Remove(comp);
                    evt(comp, mode);
                }
            }
            else
            {
                _all.Clear();
            }
        }

        #endregion
    }


    /// <summary>
    /// The array can be longer than Count, and only the first Count slots are meaningful.
    /// </summary>
    public struct Components<T>
    {
        #region Fields

        public T[] Collection;
        public int Count;

        #endregion
    }
}
