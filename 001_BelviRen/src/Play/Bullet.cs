/*
 * Models a projectile as a scene node driven by a kinematic physics body, with player and enemy
 * subclasses that choose the node and carry a damage value. Create builds the node through the
 * subclass and then the body. Shoot places and launches the body. Each frame, Update copies the
 * body transform onto the node before updating it, and Destroy returns the node to the factory and
 * frees the body. Hit only raises a flag, which BulletManager reads to drop the bullet.
 */
using System;
using Box2D.XNA;
using Pulse;
using Pulse.Events;
using Pulse.Graphics.Batching;
using Pulse.Logic;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Play.PhysicsSystem;
using Microsoft.Xna.Framework;

namespace BelviRen.Play
{
    public abstract class Bullet : ICollidable
    {
        private NodesFactory _nodesFactory;
        private Node _node;
        private PhysicsNode _body;
        protected abstract Node CreateNode(NodesFactory nodesFactory);
        protected abstract void DestroyNode(NodesFactory nodesFactory, Node node);

        private bool _hitted;

        public bool IsHitted
        {
            get { return _hitted; }
        }

        public Vector2D Position
        {
            get
            {
                return _body.Position;
            }
        }

        public Vector2D CollisionSize
        {
            get
            {
                return _body.CollisionSize;
            }
        }

        public void Hit()
        {
            _hitted = true;
        }

        protected void Create(NodesFactory nodesFactory, PhysicsSystem.Physics physics)
        {
            _nodesFactory = nodesFactory;
            _node = CreateNode(nodesFactory);
            _body = new PhysicsNode();
            // Kinematic, so the body moves at the velocity Shoot sets instead of reacting to
            // forces; the bullet passes itself as the collision owner.
            _body.Create(_node, physics, BodyType.Kinematic, true, this);
        }

        /// <summary>
        /// Angle is in degrees, and sin/cos give the direction: angle 0 yields velocity (0,
        /// -speed), and angle 90 yields (speed, additionalYSpeed).
        /// </summary>
        public void Shoot(Vector2D position, float angle, float speed, float additionalYSpeed = 0)
        {
            float radAngle = Pulse.MathHelper.ToRadians(angle);
            var sincos = new Vector2((float)Math.Sin(radAngle), (float)Math.Cos(radAngle));

            float rspeed = speed;

            _node.TransformModel.Angle = angle;

            // The start point is shifted by half the collision width: at angle 0 it moves half a
            // width toward negative X, and at angle 90 it moves half a width toward negative Y.
            float halfXOffset = _body.CollisionSize.X * 0.5f;
            _body.Position = position - new Vector2D(halfXOffset * sincos.Y, halfXOffset * sincos.X);
            _body.Body.SetLinearVelocity(new Vector2(sincos.X * rspeed, -sincos.Y * rspeed + additionalYSpeed));
        }

        /// <summary>
        /// The node goes back to the factory before the body is freed; _node is null afterwards, so
        /// Update and Draw must not be called again.
        /// </summary>
        public void Destroy() 
        {
            DestroyNode(_nodesFactory, _node);
            _node = null;
            _body.Destroy();
        }

        /// <summary>
        /// Syncing the node to the body before its update makes it draw at the physics position.
        /// </summary>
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

    internal class PlayerBullet : Bullet
    {
        public int Damage
        {
            get { return _damage; }
        }

        private int _damage;
        private int _mainLevel;

        /// <summary>
        /// Level and damage are stored before base Create because CreateNode, called from it, reads
        /// _mainLevel.
        /// </summary>
        public void Create(NodesFactory nodesFactory, PhysicsSystem.Physics physics, int mainLevel, int damage)
        {
            _mainLevel = mainLevel;
            _damage = damage;
            Create(nodesFactory, physics);
        }

        protected override Node CreateNode(NodesFactory nodesFactory)
        {
            return nodesFactory.CreateBulletNode(_mainLevel);
        }

        protected override void DestroyNode(NodesFactory nodesFactory, Node node)
        {
            nodesFactory.DestroyBulletNode(node);
        }
    }

    public class EnemyBullet : Bullet
    {
        public enum Type
        {
            Tank,
            Jeep
        }

        /// <summary>
        /// Indexed by the Type value, so its order must match the enum: Tank reads "bullet_tank"
        /// and Jeep reads "bullet_jeep".
        /// </summary>
        private static readonly string[] States =
        {
            "bullet_tank",
            "bullet_jeep"
        };

        private Type _type;
        private int _damage;

        protected override Node CreateNode(NodesFactory nodesFactory)
        {
            var node = nodesFactory.CreateEnemyBulletNode();
            node.StateMachine.SendEvent(new ParamEvent<string>(States[(int)_type]));
            node.BoundingRect = new Pulse.Rectangle(0, 0, 10, 10);
            return node;
        }

        protected override void DestroyNode(NodesFactory nodesFactory, Node node)
        {
            nodesFactory.DestroyEnemyBulletNode(node);
        }

        public int Damage
        {
            get { return _damage; }
        }

        /// <summary>
        /// _type must be set before base Create, since CreateNode uses it to pick the state event.
        /// </summary>
        public void Create(NodesFactory nodesFactory, PhysicsSystem.Physics physics, Type type, int damage)
        {
            _type = type;
            _damage = damage;
            Create(nodesFactory, physics);
        }
    }
}
