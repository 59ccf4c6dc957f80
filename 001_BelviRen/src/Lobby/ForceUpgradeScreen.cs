/*
 * Forced-upgrade screen whose node is built and destroyed by the menu nodes factory and which
 * reports touches as Clicked.
 */
using System;
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Menu;


namespace BelviRen.Lobby
{
    internal class ForceUpgradeScreen : Screen
    {
        public event Action Clicked = () => { };

        public void Create(MenuNodesFactory menuNodesFactory)
        {
            Create(menuNodesFactory, null );
        }


        protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
        {
            return menuNodesFactory.CreateForceUpgradeNode();
        }


        protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
        {
            menuNodesFactory.DestroyUpdateNode(node);
        }


        public override void SendEvent(AbstractTouchEvent e)
        {
            base.SendEvent(e);

            // Checked after normal dispatch, and regardless of IsAccepted, so any TouchEvent
            // raises Clicked.
            if (e is TouchEvent)
                Clicked();
        }
    }
}
