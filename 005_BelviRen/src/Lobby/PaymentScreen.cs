/*
 * A screen whose node the menu factory builds from the scene name given at construction, and later
 * destroys through the matching factory call. It wires no buttons of its own. It closes whenever a
 * plain touch event is still unaccepted after base dispatch.
 */
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Menu;

namespace BelviRen.Lobby
{
    internal class PaymentScreen : Screen
    {
        private readonly string _sceneName;

        internal PaymentScreen(string sceneName)
        {
            _sceneName = sceneName;
        }

        public void Create(MenuNodesFactory menuNodesFactory)
        {
            Create(menuNodesFactory, null);
        }
        protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
        {
            return menuNodesFactory.CreatePaymentNode(_sceneName);
        }
        protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
        {
            menuNodesFactory.DestroyPaymentNode(node);
        }

        public override void SendEvent(AbstractTouchEvent e)
        {
            base.SendEvent(e);

            if (e is TouchEvent && !e.IsAccepted)
            {
                FireClose();
            }
        }
    }
}
