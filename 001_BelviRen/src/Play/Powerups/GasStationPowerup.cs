/*
 * A gas-station collectable: a simple powerup whose shared node is switched to the "gas" state.
 */
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Play.PhysicsSystem;

namespace BelviRen.Play.Powerups
{
    class GasStationPowerup : SimplePowerUp
    {
        public GasStationPowerup()
            :base(Type.Gas)
        {
            
        }

        /// <summary>
        /// Makes the protected base Create available as a public call.
        /// </summary>
        public void Create(NodesFactory nodesFactory, Physics physics)
        {
            base.Create(nodesFactory, physics);
        }

        protected override void SwitchState(Node node)
        {
            node.StateMachine.SendEvent(new ParamEvent<string>("gas"));
        }
    }
}
