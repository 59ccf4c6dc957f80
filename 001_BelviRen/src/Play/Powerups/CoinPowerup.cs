/*
 * A collectable coin worth 1, 5 or 10. The AmountType picks both the node's visual state and the
 * amount it yields.
 */
using Pulse.Events;
using Pulse.Scene;

namespace BelviRen.Play.Powerups
{
    class CoinPowerup : Powerup
    {
        public enum AmountType
        {
            Coin,
            Coin5,
            Coin10
        }

        private AmountType _amountType;

        /// <summary>
        /// States and Amounts follow AmountType's order. Coin5 is index 1, which gives state
        /// "coin5" and amount 5.
        /// </summary>
        private static readonly string[] States = { "coin", "coin5", "coin10" };

        private static readonly int[] Amounts = { 1, 5, 10 };

        public CoinPowerup() : base(Type.Coin)
        {
            
        }

        public int Amount { get { return Amounts[(int)_amountType]; } }

        public void Create(NodesFactory nodesFactory, PhysicsSystem.Physics physics, AmountType amountType)
        {
            // Stored before the base Create, because that Create calls CreateNode, which reads it.
            _amountType = amountType;

            Create(nodesFactory, physics);
        }

        protected override Node CreateNode(NodesFactory nodesFactory)
        {
            var node = nodesFactory.CreateCoinNode();
            node.StateMachine.SendEvent(new ParamEvent<string>(States[(int)_amountType]));
            return node;
        }

        protected override void DestroyNode(NodesFactory nodesFactory, Node node)
        {
            node.StateMachine.SendEvent(new ParamEvent<string>("empty"));
            nodesFactory.DestroyCoinNode(node);
        }
    }
}
