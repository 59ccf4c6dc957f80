/*
 * Keeps the registry of entities and systems for a component-based entity model. Each component
 * name maps to a sequential bit index, and a Filter is a bit mask of such indexes. GetEntities
 * caches one entity set per filter and fills it from all registered entities on first request.
 * From then on, RegisterEntity, UnregisterEntity and each entity's FilterChange event keep every
 * cached set current, whether the filter was created before or after the entities. Update runs the
 * systems held by UpdateableCollection.
 */
using System;
using Pulse.Collections;
using System.Collections.Generic;
using Pulse.Components;
using System.Runtime.CompilerServices;

namespace Pulse.Entities
{
    public class Engine: GameComponent
    {
        #region Private fields

        readonly Dictionary<Filter, SetArray<Entity>> _entitiesMap;
        readonly SetArray<Entity> _allEntities;
        readonly Dictionary<string,int> _componentIndexes;
        /// <summary>
        /// Holds the next index to hand out. Each unseen component name takes the current value,
        /// and the counter then grows by one.
        /// </summary>
        int _lastComponentIndex;
        

        #endregion

        #region Public fields

        public readonly UpdateableCollection<AbstractSystem> UpdateableCollection;
        public readonly ComponentCollection<AbstractSystem> SystemCollection;
        /// <summary>
        /// The number of component slots each Entity allocates, ten by default. An Entity can only
        /// store components whose index is below this count.
        /// </summary>
        public readonly int ComponentsCount;
        
        #endregion

        #region Constructors

        public Engine(Game game)
            : this(game, 10)
        {
        }

        public Engine(Game game, int componentsCount)
            : base(game)
        {
            ComponentsCount = componentsCount;
            _entitiesMap = new Dictionary<Filter, SetArray<Entity>>();
            _allEntities = new SetArray<Entity>();
            _componentIndexes = new Dictionary<string, int>();
            SystemCollection = new ComponentCollection<AbstractSystem>(0);
            UpdateableCollection = new UpdateableCollection<AbstractSystem>(SystemCollection);
            _lastComponentIndex = 0;
        }
        #endregion
        #region Public methods

        /// <summary>
        /// Unknown names are registered as a side effect. For example, the first call with
        /// "Position" returns 0, the first with "Velocity" returns 1, and any later call with
        /// "Position" returns 0 again.
        /// </summary>
        public Index GetComponentIndex(string componentName)
        {
            int index;
            bool addNew = !_componentIndexes.TryGetValue(componentName, out index);
            if (addNew)
            {
                _componentIndexes[componentName] = _lastComponentIndex;
                index = _lastComponentIndex;
                _lastComponentIndex++;
            }
                
            Index result = new Index(index, componentName);
            return result;
        }

        public Filter GetFilterByName(params string[] names)
        {
            ulong mask = 0;

            for (int i = 0, j = names.Length; i < j; i++)
            {
                Index componentIndex = GetComponentIndex(names[i]);
                // Each name sets the bit at its index, so indexes 0 and 2 give mask 0b101, which
                // is 5.
                mask |= (1ul << componentIndex.ComponentIndex);
            }

            Filter filter = new Filter(mask);

            return filter;
        }

        public Filter GetFilterByIndex(params Index[] indexes)
        {
            ulong mask = 0;

            for (int i = 0, j = indexes.Length; i < j; i++)
            {
                mask |= (1ul << indexes[i].ComponentIndex);
            }

            Filter filter = new Filter(mask);
            return filter;
        }

        public IArrayHolder<Entity> GetAllEntities()
        {
            return _allEntities;
        }

        /// <summary>
        /// The set is built once per filter and then kept current by the registration and
        /// FilterChange handlers. A lookup reuses a stored bucket only when Filter's equality
        /// treats the new key as equal to it.
        /// </summary>
        public IArrayHolder<Entity> GetEntities(Filter filter)
        {
            SetArray<Entity> entities;
            _entitiesMap.TryGetValue(filter, out entities);
            if (entities == null)
            {
                entities = new SetArray<Entity>();
                _entitiesMap[filter] = entities;

                Entity[] all = _allEntities.Array;
                for (int i = 0, j = all.Length; i < j; i++)
                {
                    Entity entity = all[i];
                    // An entity matches when it has every bit of the filter. Mask 7 matches filter
                    // 5, but mask 4 does not.
                    if ((entity.Filter.Mask & filter.Mask)==filter.Mask)
                    {
                        entities.Add(entity);
                    }
                }
            }

            return entities;
        }

        public void RegisterEntity(Entity entity)
        {
            _allEntities.Add(entity);

            foreach (Filter filter in _entitiesMap.Keys)
            {
                // A newly registered entity joins only the already cached filters it satisfies;
                // other filters pick it up when they are first requested.
                if ((filter.Mask & entity.Filter.Mask) == filter.Mask)
                {
                    _entitiesMap[filter].Add(entity);
                }
            }

            // The subscription lets later component changes on the entity update the cached sets.
            entity.FilterChange += this.OnFilterChange;
        }

        public void UnregisterEntity(Entity entity)
        {
            _allEntities.Remove(entity);
            foreach (Filter filter in _entitiesMap.Keys)
            {
                if ((filter.Mask & entity.Filter.Mask)==filter.Mask)
                {
                    _entitiesMap[filter].Remove(entity);
                }
            }

            entity.FilterChange -= this.OnFilterChange;
        }

        protected void OnFilterChange(Entity entity)
        {
            // Comparing the masks as numbers tells a single added bit from a removed one. For
            // example, old mask 5 plus bit 1 gives 7, which is larger, so the added path runs;
            // removing bit 2 from 5 gives 1, so the removal path runs.
            if (entity.OldFilter.Mask < entity.Filter.Mask)
            {
                this.OnComponentAdded(entity);
            }
            else
            {
                this.OnComponentRemoved(entity);
            }
        }

        protected void OnComponentAdded(Entity entity)
        {
            // The xor holds only the changed bits. With old mask 1 and new mask 3 it is 2: filter
            // 3 now matches and contains bit 1, so the entity joins it, while filter 1 already
            // held the entity and shares no changed bit, so it is skipped and no duplicate is
            // added.
            ulong mask = entity.Filter.Mask ^ entity.OldFilter.Mask;

            foreach (Filter filter in _entitiesMap.Keys)
            {
                if ((filter.Mask & entity.Filter.Mask) == filter.Mask && (filter.Mask & mask) != 0)
                {
                    _entitiesMap[filter].Add(entity);
                }
            }
        }

        protected void OnComponentRemoved(Entity entity)
        {
            ulong mask = entity.Filter.Mask ^ entity.OldFilter.Mask;

            foreach (Filter filter in _entitiesMap.Keys)
            {
                // A filter is left only if it matched the old mask and needs a removed bit. When
                // the masks are equal the xor is zero and nothing changes.
                if ((filter.Mask & entity.OldFilter.Mask) == filter.Mask && (filter.Mask & mask) != 0)
                {
                    _entitiesMap[filter].Remove(entity);
                }
            }
        }

        public override void Update(GameTime time)
        {
            // Systems run in the order, and with the membership, that UpdateableCollection holds
            // over SystemCollection.
            Components<AbstractSystem> components = UpdateableCollection.Components;

            for (int i = 0; i < components.Count; i++)
            {
                components.Collection[i].Update(time);
            }
        }

        #endregion
    }
}
