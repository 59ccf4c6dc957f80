/*
 * Bullet fired by enemies. Create stores the type and damage before calling the base Create,
 * because the base calls CreateNode, which reads _type. CreateNode sends the state event for that
 * type and sets a 10 by 10 bounding rectangle.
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
    public class EnemyBullet : Bullet
    {
        public enum Type
        {
            Tank,
            Jeep
        }

        /// <summary>
        /// Indexed by Type, so the entries must stay in enum order: Tank maps to "bullet_tank" and
        /// Jeep to "bullet_jeep".
        /// </summary>
        private static readonly string[] States =
        {
            "bullet_tank", "bullet_jeep"
        };

        private Type _type;
        private int _damage;
        
        public EnemyBullet()
        {
        }

        protected override Node CreateNode(NodesFactory nodesFactory)
        {
            Node node = nodesFactory.CreateEnemyBulletNode();
            node.StateMachine.SendEvent(new ParamEvent<string>(States[(int) _type]));
            node.BoundingRect = new Rectangle(0, 0, 10, 10);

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
        /// Damage is only stored for the Damage property; nothing here applies it.
        /// </summary>
        public void Create(NodesFactory nodesFactory, Physics physics, Type type, int damage)
        {
            _type = type;
            _damage = damage;
            Create(nodesFactory, physics);
        }
    }
}
