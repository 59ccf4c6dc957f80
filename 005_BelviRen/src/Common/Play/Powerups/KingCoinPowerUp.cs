/*
 * Coin powerup of kind KingCoin that keeps all CoinPowerup behaviour, including the amount and the
 * state events, but builds and releases its node through the factory's king-coin methods.
 */
using BelviRen.Play;
using BelviRen.Play.Powerups;
using BelviRen.Play.PhysicsSystem;
using Pulse.Scene;

namespace BelviRen.Common.Play.Powerups
{
    class KingCoinPowerUp : CoinPowerup
    {
        public KingCoinPowerUp() : base(Type.KingCoin)
        {}

        protected override Node CreateCoinNode(NodesFactory nodesFactory)
        {
            return nodesFactory.CreateKingCoinNode();
        }

        protected override void DestroyCoinNode(NodesFactory nodesFactory, Node node)
        {
            nodesFactory.DestroyKingCoinNode(node);
        }
    }
}
