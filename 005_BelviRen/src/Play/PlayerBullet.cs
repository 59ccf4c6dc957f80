/*
 * Player-fired bullet. Create saves the main level and damage before the base Create, since
 * CreateNode passes the main level to the factory to choose the bullet node. DestroyNode hands the
 * node back to the factory's bullet teardown.
 */
using Box2D.XNA;
using Pulse;
using Pulse.Events;
using Pulse.Fsm;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using BelviRen.Play.PhysicsSystem;

namespace BelviRen.Play
{
    class PlayerBullet : Bullet
    {
        private int _damage;

        private int _mainLevel;

        public PlayerBullet()
        {
        }

        /// <summary>
        /// Damage is only stored and exposed here; applying it is left to the code that reads this
        /// property.
        /// </summary>
        public int Damage
        {
            get { return _damage; }
        }

        public void Create(NodesFactory nodesFactory, Physics physics, int mainLevel, int damage)
        {
            _mainLevel = mainLevel;
            _damage = damage;
            Create(nodesFactory, physics);
        }

        protected override Node CreateNode(NodesFactory nodesFactory)
        {
            Node node = nodesFactory.CreateBulletNode(_mainLevel);
            return node;
        }

        protected override void DestroyNode(NodesFactory nodesFactory, Node node)
        {
            nodesFactory.DestroyBulletNode(node);
        }
    }
}
