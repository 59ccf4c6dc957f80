/*
 * Coin pickup whose amount type selects both the node's state event and the value granted.
 * Subclasses replace only the factory calls through the two virtual hooks, so CreateNode and
 * DestroyNode still send the state events for them.
 */
using Box2D.XNA;
using BelviRen.Play.PhysicsSystem;
using Pulse.Events;
using Pulse.Scene;

namespace BelviRen.Play.Powerups
{
    internal class CoinPowerup : Powerup
    {
        public enum AmountType
        {
            Coin, Coin5, Coin10
        }

        /// <summary>
        /// Shares the AmountType index with Amounts: Coin10 is index 2, giving "coin10" and an
        /// amount of 10.
        /// </summary>
        private static readonly string[] States =
        {
            "coin",
            "coin5",
            "coin10"
        };

        private static readonly int[] Amounts =
        {
            1,
            5,
            10
        };

        private AmountType _amountType;

        public CoinPowerup() : this(Type.Coin)
        {
        }

        protected CoinPowerup(Type type) : base(type)
        {
        }

        public int Amount
        {
            // If Create never received an amount, _amountType stays Coin and this returns 1.
            get { return Amounts[(int) _amountType]; }
        }

        public void Create(NodesFactory nodesFactory, PhysicsSystem.Physics physics, AmountType amountType)
        {
            // Set before the base Create, because that calls CreateNode, which reads it.
            _amountType = amountType;
            Create(nodesFactory, physics);
        }

        protected override Node CreateNode(NodesFactory nodesFactory)
        {
            var node = CreateCoinNode(nodesFactory);
            node.StateMachine.SendEvent(new ParamEvent<string>(States[(int) _amountType]));
            return node;
        }

        protected override void DestroyNode(NodesFactory nodesFactory, Node node)
        {
            node.StateMachine.SendEvent(new ParamEvent<string>("empty"));
            DestroyCoinNode(nodesFactory, node);
        }

        protected virtual Node CreateCoinNode(NodesFactory nodesFactory)
        {
            return nodesFactory.CreateCoinNode();
        }

        protected virtual void DestroyCoinNode(NodesFactory nodesFactory, Node node)
        {
            nodesFactory.DestroyCoinNode(node);
        }
    }
}
