/*
 * Base class for the entity engine's systems. It holds the owning Engine and implements
 * IUpdateable with Active and UpdateOrder properties, and each property raises its change event.
 * Register and Unregister add this system to, or remove it from, Engine.SystemCollection, and
 * Engine.Update then calls each system's Update.
 */
using System;
using Pulse.Components;

namespace Pulse.Entities
{
    public abstract class AbstractSystem : IUpdateable
    {
        #region Public fields

        public readonly Engine Engine;

        #endregion

        #region Private fields

        private bool _active;
        private int _updateOrder;

        #endregion

        #region Constructors

        protected AbstractSystem(Engine engine)
        {
            Engine = engine;
            // Systems start active, with an UpdateOrder of zero.
            _active = true;
        }
        #endregion
        #region IUpdateable

        public event Action<IUpdateable> UpdateOrderChanged;

        public event Action<IUpdateable> ActiveChanged;

        public bool Active
        {
            get
            {
                return _active;
            }

            set
            {
                // The event fires only when the value actually changes, so assigning the current
                // value is silent.
                if (_active != value)
                {
                    _active = value;
                    if (ActiveChanged != null) ActiveChanged(this);
                }
            }
        }

        public int UpdateOrder
        {
            get
            {
                return _updateOrder;
            }

            set
            {
                if (_updateOrder != value)
                {


                    _updateOrder = value;
                    if (UpdateOrderChanged != null) UpdateOrderChanged(this);
                }
            }
        }

        #endregion

        #region Public methods

        public abstract void Update(GameTime time);

        public void Register(){ Engine.SystemCollection.Add(this); }

        /// <summary>
        /// Removal uses Deinitialize mode, whereas Register adds without any mode argument.
        /// </summary>
        public void Unregister(){ Engine.SystemCollection.Remove(this, ComponentRemoveMode.Deinitialize); }

        #endregion
    }
}
