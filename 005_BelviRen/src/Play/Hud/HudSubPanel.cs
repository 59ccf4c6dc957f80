/*
 * Abstract Screen subclass that adds no state or behaviour beyond a protected parameterless
 * constructor; the pause panel and the brag and loser popups derive from it.
 */
using Pulse.Scene;
using Pulse.Events;
using static Pulse.Game;
using Pulse.Fsm;
using BelviRen.Menu;
using BelviRen.Utils;
using BelviRen.Network;
using BelviRen.Network.Utils;
using BelviRen.Lobby;
using BelviRen.Lobby.Exchange;
using BelviRen.Common;
using BelviRen.Social;
using BelviRen.Common.Social.Analytics.Events;
using BelviRen.Common.Social;
using BelviRen.Play.Rivals;
using BelviRen.Challenge;


namespace BelviRen.Play.Hud
{
	public abstract class HudSubPanel : Screen
	{
		protected HudSubPanel() {}
	}
}
