/*
 * A repair kit pickup that carries the number of hits it restores and shows the armor state on its
 * node.
 */
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Play.PhysicsSystem;


namespace BelviRen.Play.Powerups
{
	class RepairKitPowerUp : SimplePowerUp
	{
		private int _hits; 

		public RepairKitPowerUp()
			: base(Type.RepairKit)
		{


		}

		public int Hits
		{
			get { return _hits; }
		}


		/// <summary>
		/// PowerupManager reads Hits on collection and adds it to the living player's hits.
		/// </summary>
		public void Create(NodesFactory nodesFactory, Physics physics, int hits)
		{
			_hits = hits;
			base.Create(nodesFactory, physics);
		}

		protected override void SwitchState(Node node)
		{
			node.StateMachine.SendEvent(new ParamEvent<string>("armor"));
		}
	}
}
