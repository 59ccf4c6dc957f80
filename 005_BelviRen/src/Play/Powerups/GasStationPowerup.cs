/*
 * Simple powerup of kind Gas; its public Create forwards to the base, and SwitchState puts the
 * node's state machine into the "gas" state.
 */
using BelviRen.Play.PhysicsSystem;
using Pulse.Events;
using Pulse.Scene;

namespace BelviRen.Play.Powerups
{
    class GasStationPowerup : SimplePowerUp
    {
        public GasStationPowerup() : base(Type.Gas)
        {
        }

        public new void Create(NodesFactory nodesFactory, PhysicsSystem.Physics physics)
        {
            base.Create(nodesFactory, physics);
        }

        protected override void SwitchState(Node node)
        {
            node.StateMachine.SendEvent(new ParamEvent<string>("gas"));
        }
    }
}
