/*
 * Popup body for the invite-limit message. It writes the limit into the "blocktxt" label and
 * closes when the OK button is clicked, or when a touch reaches the screen and no control accepts
 * it.
 */
using Pulse;
using Pulse.Events;
using Pulse.MVC;
using Pulse.Scene;
using Pulse.Content;
using Pulse.Components;

using Pulse.Graphics;
using Pulse.Graphics.Batching;

using BelviRen.Menu;
using BelviRen.Utils;


namespace BelviRen.Lobby
{
	internal class TooManyInvitesScreen : Screen
    {
		private readonly int _maxInvitesCount;

		public TooManyInvitesScreen(int maxInvitesCount){
			_maxInvitesCount = maxInvitesCount;
		}

        public void Create(MenuNodesFactory menuNodesFactory)
        {
            // Passes null as the second argument of the base Create, so this screen is built
            // without a second object.
            Create(menuNodesFactory, null);
        }

        protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
        {
            Node node = menuNodesFactory.CreateTooManyInvitesNode();
            TextRendererNode blockTxt = node.FindById<TextRendererNode>("blocktxt");
			ButtonNode ok = node.FindById<ButtonNode>("okBtn");

			ok.Clicked += FireClose;
			// The label shows only the bare number, for example "5" when the limit is 5.
			blockTxt.EditedLine.Text = _maxInvitesCount.ToString();
            return node;
        }

        protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
        {
            node.Dispose();
        }

        public override void SendEvent(AbstractTouchEvent e)
        {
            base.SendEvent(e);
            // Only a plain TouchEvent left unaccepted by the node tree closes the popup; other
            // AbstractTouchEvent kinds, and touches a control accepted, do not.
            if (e is TouchEvent && !e.IsAccepted)
                FireClose();
        }
    }
}
