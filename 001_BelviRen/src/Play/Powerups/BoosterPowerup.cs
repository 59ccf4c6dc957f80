/*
 * A collectable that carries a booster type and shows it by sending the matching state name to a
 * shared powerup node. The type must be stored before the base Create runs, because that Create
 * calls CreateNode.
 */
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Play.Boosters;

namespace BelviRen.Play.Powerups
{
    class BoosterPowerup : Powerup
    {
        private Booster.Type _type;

        public Booster.Type BoosterType
        {
            get { return _type; }
        }

        /// <summary>
        /// Indexed by the booster type's integer value, so only values 0 to 3 are valid. Any other
        /// value throws IndexOutOfRangeException.
        /// </summary>
        private static readonly string[] States = { "nitro", "magnet", "doubleshot", "x2" };

        public BoosterPowerup()
            : base(Type.Booster)
        {
        }

        public void Create(NodesFactory nodesFactory, PhysicsSystem.Physics physics, Booster.Type type)
        {
            _type = type;

            Create(nodesFactory, physics);
        }

        protected override Node CreateNode(NodesFactory nodesFactory)
        {
            var node = nodesFactory.CreatePowerupNode();
            node.StateMachine.SendEvent(new ParamEvent<string>(States[(int)_type]));
            return node;
        }

        protected override void DestroyNode(NodesFactory nodesFactory, Node node)
        {
            node.StateMachine.SendEvent(new ParamEvent<string>("empty"));
            nodesFactory.DestroyPowerupNode(node);
        }
    }
}
