/*
 * Base for pickups that share the generic powerup node and differ only in the state event their
 * subclass sends to it.
 */
using Pulse.Events;
using Pulse.Scene;

namespace BelviRen.Play.Powerups
{
	internal abstract class SimplePowerUp : Powerup
	{
		protected abstract void SwitchState(Node node);

		protected SimplePowerUp(Type type) : base(type)
		{

		}

		protected override Node CreateNode(NodesFactory nodesFactory)
		{
			Node result = nodesFactory.CreatePowerupNode();
			SwitchState(result);
			return result;
		}

		protected override void DestroyNode(NodesFactory nodesFactory, Node node)
		{
			// The empty event goes to the node before the node is handed back to the factory.
			node.StateMachine.SendEvent(new ParamEvent<string>("empty"));
			nodesFactory.DestroyPowerupNode(node);
		}
	}
}
