/*
 * Booster pickup that remembers which booster it grants and sets its powerup node to a matching
 * state; an "empty" state is sent before the node goes back to the factory.
 */
using Box2D.XNA;
using BelviRen.Play.Boosters;
using BelviRen.Play.PhysicsSystem;
using Pulse.Events;
using Pulse.Scene;

namespace BelviRen.Play.Powerups
{
    class BoosterPowerup : Powerup
    {
        /// <summary>
        /// Indexed by the numeric Booster.Type value, so the order must match that enum; a value of
        /// 4 or more throws IndexOutOfRangeException in CreateNode.
        /// </summary>
        private static readonly string[] States =
        {
            "nitro",
            "magnet",
            "doubleshot",
            "x2"
        };

        private Booster.Type _type;

        public BoosterPowerup() : base(Type.Booster)
        {
        }

        public Booster.Type BoosterType
        {
            get { return _type; }
        }

        public void Create(NodesFactory nodesFactory, PhysicsSystem.Physics physics, Booster.Type type)
        {
            // Set before the base Create, because that calls CreateNode, which reads it.
            _type = type;
            Create(nodesFactory, physics);
        }

        protected override Node CreateNode(NodesFactory nodesFactory)
        {
            var node = nodesFactory.CreatePowerupNode();
            node.StateMachine.SendEvent(new ParamEvent<string>(States[(int) _type]));
            return node;
        }

        protected override void DestroyNode(NodesFactory nodesFactory, Node node)
        {
            node.StateMachine.SendEvent(new ParamEvent<string>("empty"));
            nodesFactory.DestroyPowerupNode(node);
        }
    }
}
