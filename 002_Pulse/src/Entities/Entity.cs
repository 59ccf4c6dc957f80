/*
 * An entity that stores component data in slots indexed by the engine's component indexes. It
 * tracks which slots are filled as a Filter bit mask and keeps the previous mask in OldFilter.
 * AddComponent, RemoveComponent and the Filter setter update both masks and then raise
 * FilterChange, which the Engine uses to diff the masks and move the entity between its cached
 * filter sets. Get, Set and HasComponent access the stored DataHolder by Index.
 */
using System;
using Pulse.Components;
using Pulse.Collections;

namespace Pulse.Entities
{
    public class Entity
    {
        #region Private fields

        readonly IDataHolder[] _components;
        readonly Engine _engine ;
        Filter _filter;
        Filter _oldFilter;

        #endregion

        #region Constructors
        
        public Entity(Engine engine)
        {
            _filter = new Filter(0);
            _oldFilter = new Filter(0);
            _engine = engine;
            // There is one slot per component index, so AddComponent with an index at or above
            // ComponentsCount throws IndexOutOfRangeException.
            _components = new IDataHolder [engine.ComponentsCount];
        }
        #endregion
        #region Events

        public event Action<Entity> FilterChange;
        #endregion
        #region Public indexer

        public IDataHolder this[Index index]
        {
            get { return _components[index.ComponentIndex]; }
        }
        #endregion

        #region Public properties

        public Filter OldFilter { get { return _oldFilter; } }

        public Filter Filter
        {
            get
            {
                return _filter;
            }
            set
            {
                // Only a different filter raises FilterChange. OldFilter receives a copy of the
                // previous mask so listeners can compare old and new.
                if (!_filter.Equals(value))
                {
                    _oldFilter = new Filter(_filter.Mask);
                    _filter = value;
                    if (FilterChange != null) { FilterChange(this); }
                }
            }
        }

        #endregion

        #region Public methods

        public void Register() { _engine.RegisterEntity(this); }

        public void Unregister() { _engine.UnregisterEntity(this); }
        
        /// <summary>
        /// The cast throws when the slot holds data of another type, and an empty slot throws on
        /// null access.
        /// </summary>
        public T Get<T>(Index index){ return ((DataHolder<T>)_components[index.ComponentIndex]).Data;}
                      
        public bool HasComponent<T>(Index index)
        {
            // Returns false both for an empty slot and for data of a different type.
            return _components[index.ComponentIndex] as DataHolder<T> != null;
        }
        
        public void Set<T>(Index index, T component)
        {
            ((DataHolder<T>)_components[index.ComponentIndex]).Data = component;
        }

        public Index AddComponent<T>(string componentName, T component)
        {
            // The current filter is saved before the new bit is set so the Engine can xor the two
            // masks. Adding a name the entity already has replaces the data and keeps the mask,
            // yet still raises FilterChange, and the Engine then changes no sets.
            _oldFilter = _filter;
            Index componentIndex = _engine.GetComponentIndex(componentName);
            int index = componentIndex.ComponentIndex;
            _filter = new Filter(_filter.Mask | (1ul << index));
            _components[index] = new DataHolder<T>(component);
            if (FilterChange != null) { FilterChange(this); }
            return componentIndex;
        }

        /// <summary>
        /// Removing a name the entity lacks also raises FilterChange with equal masks, which leaves
        /// every set unchanged.
        /// </summary>
        public void RemoveComponent(string componentName)
        {
            _oldFilter = _filter;
            Index componentIndex = _engine.GetComponentIndex(componentName);
            int index = componentIndex.ComponentIndex;
            _filter = new Filter (_filter.Mask & ~(1ul << index));
            _components[index] = null;
            if (FilterChange != null) { FilterChange(this); }
        }

        #endregion
    }

    /// <summary>
    /// Pairs a component's bit index with its name, as returned by Engine.GetComponentIndex.
    /// </summary>
    public struct Index
    {
        public readonly int ComponentIndex;
        public readonly string ComponentName;

        internal Index(int index, string name)
        {
            ComponentIndex = index;
            ComponentName = name;
        }
    }
}
