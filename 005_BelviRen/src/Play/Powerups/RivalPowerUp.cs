/*
 * A bounty pickup that carries a leaderboard rival and picks its node state from the rival's bot
 * id.
 */
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Play.Rivals;
using BelviRen.Play.PhysicsSystem;

namespace BelviRen.Play.Powerups
{
	class RivalPowerUp : SimplePowerUp
	{
		private GameRival _rival;

		public RivalPowerUp() : base(Type.Rival)
		{

		}

		public void Create(NodesFactory nodesFactory, Physics physics, GameRival rival)
		{
			// SwitchState reads _rival, so the rival must be set before the node is created.
			_rival = rival;
			base.Create(nodesFactory, physics);
		}

        protected override void SwitchState(Node node)
        {
            // Only a nonzero BotId sends an event; for example, BotId 7 sends bounty_7. Otherwise
            // no state event is sent.
            if(_rival.BotId != 0)
                node.StateMachine.SendEvent(new ParamEvent<string>($"bounty_{_rival.BotId}"));
        }

        public GameRival Rival
		{
			get { return _rival; }
		}
	}
}
