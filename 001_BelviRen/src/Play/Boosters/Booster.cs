/*
 * Abstract base for power-ups attached to the player's vehicle. Create gets a booster node from
 * the factory and sends it the animation state for the booster type. Apply stores the vehicle and
 * calls ConnectImpl, Update centres the node on the vehicle and then calls UpdateImpl, and Destroy
 * hands the node back and calls DisconnectImpl. Subclasses supply IsFinished and Prolong and
 * override the hooks.
 */
using Pulse;
using Pulse.Events;
using Pulse.Graphics;
using Pulse.Graphics.Batching;
using Pulse.Resources;
using Pulse.Scene;
using BelviRen.Play.Configs;
using System;
using System.Collections.Generic;

namespace BelviRen.Play.Boosters
{
    public abstract class Booster
    {
        public abstract bool IsFinished { get; }
        public abstract void Prolong();

        /// <summary>
        /// The base returns null, so callers must allow for a missing list; some subclasses return
        /// a list of types.
        /// </summary>
        public virtual List<Type> ReplaceList
        {
            get { return null; }
        }

        public virtual bool Respawn
        {
            get { return false; }
        }

        /// <summary>
        /// Values index Names and States, so the order here must match those arrays; Count sits
        /// between the four basic types and the extended ones.
        /// </summary>
        public enum Type
        {
            Nitro,
            Magnet,
            Doubleshot,
            X2,
            Count,
            StartX2,
            SuperNitro,
            SuperDoubleshot,
            MegaMagnet,
            ExtraKillScore,
        }

		/// <summary>
		/// Indexed by (int)Type, e.g. SuperNitro (6) maps to "nitro", so the extended types reuse
		/// the basic types' names.
		/// </summary>
		public static readonly string[] Names = new string[] { "nitro", "magnet", "doubleshot", "x2", "count", "x2", "nitro", "doubleshot", "magnet", "x2" };
        protected static readonly string[] States = new string[] { "nitro", "magnet", "doubleshot", "x2", "count", "x2", "nitro", "doubleshot", "magnet", "x2" };

        public Type BoosterType { get { return _type; } }

        protected Booster(Type type)
        {
            _type = type;
        }

        public void SetDurationMultiplier(float multiplier)
        {
            _durationMultiplier = multiplier;
        }

        protected void Create(NodesFactory nodesFactory)
        {
            // States needs an entry for every Type value, or this lookup throws.
            var name = States[(int)_type];
            _node = nodesFactory.CreateBoosterNode();
            _node.TransformModel.Scale = Vector2D.One;
            // The state machine is reset before the type's state event is sent.
            _node.StateMachine.Restart();
            _node.StateMachine.SendEvent(new ParamEvent<string>(name));
            _nodesFactory = nodesFactory;
        }

        public void Update(GameTime time)
        {
            // The vehicle position is in physics units and is scaled by 100 into node units, then
            // half of Size is added to centre it; e.g. position (2, 3) and size (40, 80) give
            // (220, 340).
            _node.TransformModel.Position = new Vector2D(_vehicle.Position.X * 100 + _vehicle.Size.X * 0.5f, _vehicle.Position.Y * 100 + _vehicle.Size.Y * 0.5f);
            _node.Update(time);
            UpdateImpl(time);
        }

        /// <summary>
        /// Must be called before Update, which reads _vehicle.
        /// </summary>
        public virtual void Apply(PlayerVehicle vehicle)
        {
            _vehicle = vehicle;
            ConnectImpl();
        }
        protected virtual void ConnectImpl() { }
        protected virtual void DisconnectImpl() { }
        protected virtual void UpdateImpl(GameTime time) { }

        public void Draw(GameTime time, Batcher batcher) 
        {
            _node.Draw(time, batcher);
        }

        public void Destroy()
        {
            // The node is sent to "empty" before it goes back to the factory.
            _node.StateMachine.SendEvent(new ParamEvent<string>("empty"));
            _nodesFactory.DestroyBoosterNode(_node);
            _node = null;
            // DisconnectImpl runs after _node is cleared, so overrides must not use the node.
            DisconnectImpl();
        }

        protected PlayerVehicle _vehicle;
        readonly Type _type;
        protected Node _node;
        protected NodesFactory _nodesFactory;
        /// <summary>
        /// Scales each booster's duration or distance; the factory sets it, and 1 leaves config
        /// values unchanged.
        /// </summary>
        protected float _durationMultiplier = 1;
    }
}
