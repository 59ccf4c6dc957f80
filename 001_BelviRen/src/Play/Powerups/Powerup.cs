/*
 * Base for all collectables. Create asks the subclass for a scene node and attaches a dynamic
 * physics body to it. Update applies a constant force, reads the body's position back and syncs
 * the node. A collision with the player vehicle marks the powerup collected, and Destroy returns
 * the node through the subclass hook and frees the body.
 */
using System;
using Box2D.XNA;
using Pulse;
using Pulse.Components;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using BelviRen.Common.Portable.Play.PhysicsSystem;
using BelviRen.Play.PhysicsSystem;
using Vector2 = Microsoft.Xna.Framework.Vector2;

namespace BelviRen.Play.Powerups
{
    public abstract class Powerup : ICollidable, IMeasurable
    {
        public enum Type
        {
            Booster,
            Coin,
            RepairKit,
            Spin2Win,
            Rival,
            Key,
            Gas
        }

        private Node _node;

        private PhysicsNode _body;

        private NodesFactory _nodesFactory;

        private Vector2D _position;

        private bool _collected;

        protected readonly Type _powerupType;

        protected Powerup(Type type)
        {
            _powerupType = type;
        }

        public Vector2D Position
        {
            get { return _position; }
            // Writes both the cached position and the body, so it needs Create to have run and
            // Destroy not yet.
            set
            {
                _position = value;
                _body.Position = value;
            }
        }

        public bool IsCollected
        {
            get { return _collected; }
        }

        public Body Body
        {
            get { return _body.Body; }
        }

        public Vector2D CollisionSize
        {
            get { return _body.CollisionSize; }
        }

        public Type PowerupType
        {
            get { return _powerupType; }
        }

        protected void Create(NodesFactory nodesFactory, PhysicsSystem.Physics physics)
        {
            _node = CreateNode(nodesFactory);

            _body = new PhysicsNode();
            _body.Create(_node, physics, BodyType.Dynamic, false, this);

            _nodesFactory = nodesFactory;
        }

        protected abstract Node CreateNode(NodesFactory nodesFactory);

        /// <summary>
        /// The impulse is multiplied by mass so it acts as a direct change in velocity. An impulse
        /// of (0,-5) on a body of mass 2 applies (0,-10) and changes the velocity by (0,-5).
        /// </summary>
        public void Init(Vector2D velocity, Vector2D impulse)
        {
            var body = _body.Body;

            body.SetLinearVelocity(new Vector2(velocity.X, velocity.Y));
            body.ApplyLinearImpulse(new Vector2(impulse.X, impulse.Y) * body.GetMass(), body.GetWorldCenter());
        }

        public void Destroy()
        {
            DestroyNode(_nodesFactory, _node);

            _node = null;

            _body.Destroy();
            _body = null;
        }

        protected abstract void DestroyNode(NodesFactory nodesFactory, Node node);

        public void Update(GameTime time)
        {
            var body = _body.Body;

            // A force of 10 times the mass along +Y gives every powerup the same acceleration of
            // 10, whatever its mass.
            body.ApplyForce(new Vector2(0, 10 * body.GetMass()), body.GetWorldCenter());
            _position = _body.Position;
            _body.TransformNode2Body();

            _node.Update(time);
        }

        public void Draw(GameTime time, Batcher batcher)
        {
            _node.Draw(time, batcher);
        }

        /// <summary>
        /// Only the player vehicle marks a powerup collected, and the flag is never reset.
        /// </summary>
        public void OnCollide(ICollidable other, Vector2D normal)
        {
            if (other is PlayerVehicle)
            {
                _collected = true;
            }
        }
    }
}
