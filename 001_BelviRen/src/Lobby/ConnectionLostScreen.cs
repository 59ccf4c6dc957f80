/*
 * Error screen built from the factory's oops node. It closes on any touch event that is still
 * unaccepted after normal handling, so a touch that no control takes dismisses it.
 */
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Menu;

namespace BelviRen.Lobby
{
    class ConnectionLostScreen : Screen
    {
        public void Create(MenuNodesFactory menuNodesFactory)
        {
            Create(menuNodesFactory, null);
        }

        protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
        {
            return menuNodesFactory.CreateOopsNode();
        }

        protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
        {
            menuNodesFactory.DestroyOopsNode(node);
        }

        public override void SendEvent(AbstractTouchEvent e)
        {
            base.SendEvent(e);
            // Only TouchEvent instances are checked; other AbstractTouchEvent kinds pass through
            // without closing the screen.
            var te = e as TouchEvent;
            if (te != null && !te.IsAccepted)
            {
                FireClose();
            }
        }
    }
}
