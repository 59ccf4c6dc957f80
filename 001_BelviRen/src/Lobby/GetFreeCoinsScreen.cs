/*
 * Free-coins offer screen whose node is created and destroyed through the menu nodes factory. Its
 * okBtn is looked up and subscribed when controls initialize and unsubscribed when they are torn
 * down. Pressing OK raises OkClicked and then closes, and a touch nothing accepted during dispatch
 * closes without it.
 */
using System;
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Menu;

namespace BelviRen.Lobby
{
    internal class GetFreeCoinsScreen : Screen
    {
        public event Action OkClicked = () => { };

        private ButtonNode _okBtn;

        public void Create(MenuNodesFactory menuNodesFactory)
        {
            // Passes null where FreeLivesPopup passes its top panel.
            Create(menuNodesFactory, null );
        }

        protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
        {
            return menuNodesFactory.CreateFreeCoinsNode();
        }

        protected override void InitializeControls(Node node)
        {
            base.InitializeControls(node);

            _okBtn = node.FindById<ButtonNode>("okBtn");
            _okBtn.Clicked += OnOkClicked;
        }

        protected override void DeinitializeControls(Node node)
        {
            base.DeinitializeControls(node);

            _okBtn.Clicked -= OnOkClicked;
        }


        private void OnOkClicked()
        {
            // Raised before FireClose so a listener sees the OK choice before the close.
            OkClicked();
            FireClose();
        }

        protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
        {
            menuNodesFactory.DestroyFreeCoinsNode(node);
        }

        public override void SendEvent(AbstractTouchEvent e)
        {
            base.SendEvent(e);

            // Only TouchEvents still unaccepted after base dispatch close the screen.
            if (e is TouchEvent && !e.IsAccepted)
                FireClose();
        }
    }
}
