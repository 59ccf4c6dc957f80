/*
 * Abstract collectible that falls through the physics world until the player touches it. Create
 * asks the subclass for a node, then wraps it in a dynamic physics body that reports collisions to
 * this object. Update applies a constant mass-scaled force, reads the body's position and moves
 * the node to match. OnCollide marks the item collected on contact with the player, and Destroy
 * hands the node back through the subclass hook before releasing the body.
 */
using Box2D.XNA;
using Pulse;
using Pulse.Components;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using BelviRen.Common.Portable.Play.PhysicsSystem;
using BelviRen.Play.PhysicsSystem;
using IMeasurable = BelviRen.Common.Portable.Play.PhysicsSystem.IMeasurable;
using Vector2 = Pulse.Vector2D;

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
            Gas,
            KingCoin
        }

        private Node _node;

        private PhysicsNode _body;

        private NodesFactory _nodesFactory;

        private Vector2 _position;

        /// <summary>
        /// Set by OnCollide on contact with the player and never cleared.
        /// </summary>
        private bool _collected;

        protected readonly Type _powerupType;

        protected Powerup(Type type)
        {
            _powerupType = type;
        }

        public Vector2 Position
        {
            get { return _position; }
            // Writes through to the physics body, so it throws NullReferenceException before
            // Create or after Destroy.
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
            get
            {
                return _body.Body;
            }
        }

        public Vector2 CollisionSize
        {
            get
            {
                return _body.CollisionSize;
            }
        }

        public Type PowerupType
        {
            get { return _powerupType; }
        }

        protected void Create(NodesFactory nodesFactory, PhysicsSystem.Physics physics)
        {
            // CreateNode runs before the body exists, so subclasses must set any fields it reads
            // before calling this.
            _node = CreateNode(nodesFactory);
            _body = new PhysicsNode();
            _body.Create(_node, physics, BodyType.Dynamic, false, this);
            _nodesFactory = nodesFactory;
        }

        public void Init(Vector2 velocity, Vector2 impulse)
        {
            var body = _body.Body;
            body.SetLinearVelocity(new Microsoft.Xna.Framework.Vector2(velocity.X, velocity.Y));
            // Scaling by mass turns the impulse into a direct velocity change: impulse (0, -3)
            // adds (0, -3) to the velocity whatever the mass.
            body.ApplyLinearImpulse(new Microsoft.Xna.Framework.Vector2(impulse.X, impulse.Y) * body.GetMass(), body.GetWorldCenter());
        }

        public void Destroy()
        {
            DestroyNode(_nodesFactory, _node);
            _node = null;
            _body.Destroy();
            // A second Destroy call throws, because _body is null after the first.
            _body = null;
        }

        public void Update(GameTime time)
        {
            var body = _body.Body;
            // A force scaled by mass gives every powerup the same acceleration of 10 along +Y,
            // whatever its mass.
            body.ApplyForce(new Microsoft.Xna.Framework.Vector2(0, 10 * body.GetMass()), body.GetWorldCenter());
            // Position is read back from the body after physics moves it, and the node is then
            // placed to match the body.
            _position = _body.Position;
            _body.TransformNode2Body();
            _node.Update(time);
        }

        public void Draw(GameTime time, Batcher batcher)
        {
            _node.Draw(time, batcher);
        }

        public void OnCollide(ICollidable other, Vector2 normal)
        {
            if (other is PlayerVehicle)
            {
                _collected = true;
            }
        }

        protected abstract Node CreateNode(NodesFactory nodesFactory);

        protected abstract void DestroyNode(NodesFactory nodesFactory, Node node);
    }
}
