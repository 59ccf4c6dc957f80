/*
 * Powerups that share one generic node and differ only in the state their subclass sends in
 * SwitchState.
 */
using Pulse.Events;
using Pulse.Scene;

namespace BelviRen.Play.Powerups
{
    abstract class SimplePowerUp : Powerup
    {
        protected override Node CreateNode(NodesFactory nodesFactory)
        {
            var node = nodesFactory.CreatePowerupNode();
            SwitchState(node);
            return node;
        }

        protected override void DestroyNode(NodesFactory nodesFactory, Node node)
        {
            // The state is reset to "empty" before the node is handed back to the factory.
            node.StateMachine.SendEvent(new ParamEvent<string>("empty"));
            nodesFactory.DestroyPowerupNode(node);
        }

        protected abstract void SwitchState(Node node);

        protected SimplePowerUp(Type type) : base(type)
        {
        }
    }
}
