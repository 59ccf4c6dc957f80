/*
 * A free-spin pickup that selects the spin state on the shared node. Collecting it adds one free
 * spin to the profile.
 */
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Play.PhysicsSystem;

namespace BelviRen.Play.Powerups
{
	class SpinPowerUp : SimplePowerUp
	{
		public SpinPowerUp() : base(Type.Spin2Win)
		{
			
		}

		public void Create(NodesFactory nodesFactory, Physics physics)
		{
			base.Create(nodesFactory, physics);
		}

        protected override void SwitchState(Node node)
        {
            node.StateMachine.SendEvent(new ParamEvent<string>("spin"));
        }
    }
}
