/*
 * Pickup that carries a number of armor hits: Create stores the count before the base setup, and
 * SwitchState sends its node the "armor" event.
 */
using System;
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Play.PhysicsSystem;

namespace BelviRen.Play.Powerups
{
	class RepairKitPowerUp : SimplePowerUp
	{
		private int _hits;

		public int Hits => _hits;

		protected override void SwitchState(Node node)
		{
			node.StateMachine.SendEvent(new ParamEvent<string>("armor"));
		}

		public void Create(NodesFactory nodesFactory, Physics physics, int hits)
		{
			_hits = hits;
			Create(nodesFactory, physics);
		}

		public RepairKitPowerUp() : base(Type.RepairKit)
		{
		}
	}
}
