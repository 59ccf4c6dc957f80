/*
 * Pickup that carries a GameRival, which PowerupManager reads on collection for the toast and the
 * rival list.
 */
using Pulse.Events;
using Pulse.Graphics;
using Pulse.Profiling;
using Pulse.Scene;
using Pulse.Utils;
using BelviRen.Common;
using BelviRen.Menu;
using BelviRen.Play.PhysicsSystem;
using BelviRen.Play.Rivals;

namespace BelviRen.Play.Powerups
{
	class RivalPowerUp : SimplePowerUp
	{
		private GameRival _rival;

		public GameRival Rival => _rival;

		protected override void SwitchState(Node node)
		{
			// Nodes for rivals with BotId 0 keep their default state. Other rivals get an event
			// named from the id, for example "bounty_3".
			if (_rival.BotId != 0)
			{
				node.StateMachine.SendEvent(new ParamEvent<string>(string.Format("bounty_{0}", _rival.BotId)));
			}
		}

		public void Create(NodesFactory nodesFactory, Physics physics, GameRival rival)
		{
			_rival = rival;
			Create(nodesFactory, physics);
		}

		public RivalPowerUp() : base(Type.Rival)
		{
		}
	}
}
