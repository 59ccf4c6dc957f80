/*
 * Base for projectiles backed by a kinematic physics body. Create asks the subclass for a node and
 * binds a PhysicsNode to it, with this object as the collidable. Shoot places and launches the
 * body, and Update syncs node and body through TransformNode2Body and then updates the node.
 * OnCollide is empty, so a bullet is marked only when other code calls Hit; BulletManager then
 * removes it.
 */
using System;
using Box2D.XNA;
using Pulse;
using Pulse.Events;
using Pulse.Fsm;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using BelviRen.Play.PhysicsSystem;

namespace BelviRen.Play
{
    public abstract class Bullet : ICollidable
    {
        private NodesFactory _nodesFactory;
        private Node _node;

        private PhysicsNode _body;
        private bool _hitted;

        protected abstract Node CreateNode(NodesFactory nodesFactory);
        protected abstract void DestroyNode(NodesFactory nodesFactory, Node node);

        protected Bullet()
        {
        }

        public bool IsHitted
        {
            get { return _hitted; }
        }

        public Vector2D Position
        {
            get { return _body.Position; }
        }

        public Vector2D CollisionSize
        {
            get { return _body.CollisionSize; }
        }

        public void Hit()
        {
            _hitted = true;
        }

        protected void Create(NodesFactory nodesFactory, Physics physics)
        {
            _nodesFactory = nodesFactory;
            _node = CreateNode(nodesFactory);
            _body = new PhysicsNode();
            _body.Create(_node, physics, BodyType.Kinematic, true, this);
        }

        /// <summary>
        /// The angle is in degrees with direction (sin, cos). Y velocity uses -cos, so angle 0
        /// gives (0, -speed + additionalYSpeed) and angle 90 gives (speed, additionalYSpeed).
        /// </summary>
        public void Shoot(Vector2D position, float angle, float speed, float additionalYSpeed = 0)
        {
            float radAngle = MathHelper.ToRadians(angle);
            Microsoft.Xna.Framework.Vector2 direction = new Microsoft.Xna.Framework.Vector2((float) Math.Sin(radAngle), (float) Math.Cos(radAngle));
            float velocity = speed;

            _node.TransformModel.Angle = angle;

            float halfWidth = _body.CollisionSize.X*0.5f;
            // Shifts the spawn point by half the collision width along (direction.Y, direction.X).
            // At angle 0 this moves it halfWidth toward negative X.
            _body.Position = position - new Vector2D(halfWidth*direction.Y, halfWidth*direction.X);
            _body.Body.SetLinearVelocity(new Microsoft.Xna.Framework.Vector2(direction.X*velocity, -direction.Y*velocity + additionalYSpeed));
        }

        /// <summary>
        /// The node goes back to the factory before the body is destroyed. Afterwards _node is
        /// null, so Update and Draw must not be called.
        /// </summary>
        public void Destroy()
        {
            DestroyNode(_nodesFactory, _node);
            _node = null;
            _body.Destroy();
        }

        public void Update(GameTime time)
        {
            _body.TransformNode2Body();
            _node.Update(time);
        }

        public void Draw(GameTime time, Batcher batcher)
        {
            _node.Draw(time, batcher);
        }

        public void OnCollide(ICollidable other, Vector2D normal)
        {
            
        }
    }
}
