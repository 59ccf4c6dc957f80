/*
 * A Screen whose node is created and destroyed through MenuNodesFactory and which closes itself on
 * a touch that nothing inside it accepts.
 */
using BelviRen.Menu;
using Pulse.Scene;

namespace BelviRen.Lobby
{
	internal class IvitaionFailedScreen : Screen 
	{
		public void Create (MenuNodesFactory menuNodesFactory)
		{
			Create (menuNodesFactory, null);
		}

		protected override Node CreateNode (MenuNodesFactory menuNodesFactory)
		{
			return menuNodesFactory.CreateIvitaionFailedNode ();
		}

		protected override void DestroyNode (MenuNodesFactory menuNodesFactory, Node node)
		{
			menuNodesFactory.DestroyIvitaionFailedNode (node);
		}

		public override void SendEvent (Pulse.Events.AbstractTouchEvent e)
		{
			base.SendEvent (e);

			// This check runs after base dispatch so children get the touch first; only a
			// TouchEvent that is still unaccepted fires Close, and other touch kinds are ignored.
			if (e is Pulse.Events.TouchEvent && !e.IsAccepted) {
				FireClose ();
			}
		}
	}
}
