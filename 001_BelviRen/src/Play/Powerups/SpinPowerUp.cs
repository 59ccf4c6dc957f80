/*
 * Free-spin pickup: it uses the base setup unchanged and sends its node the "spin" event.
 */
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Play.PhysicsSystem;

namespace BelviRen.Play.Powerups
{
	class SpinPowerUp : SimplePowerUp
	{
		protected override void SwitchState(Node node)
		{
			node.StateMachine.SendEvent(new ParamEvent<string>("spin"));
		}

		public void Create(NodesFactory nodesFactory, Physics physics)
		{
			base.Create(nodesFactory, physics);
		}

		public SpinPowerUp() : base(Type.Spin2Win)
		{
		}
	}
}
