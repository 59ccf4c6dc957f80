/*
 * Screen for the free-life-for-video offer, with its node built and destroyed by the menu nodes
 * factory. The okBtn handler is attached while controls are initialized and removed when they are
 * torn down. OK raises OkClicked and then closes; a touch left unaccepted after normal dispatch
 * closes without OkClicked.
 */
using System;
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Menu;

namespace BelviRen.Lobby
{
    internal class FreeLiveForVideoScreen : Screen
    {
        public event Action OkClicked = () => { };

        private ButtonNode _okBtn;

        public void Create(MenuNodesFactory menuNodesFactory)
        {
            Create(menuNodesFactory, null);
        }

        protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
        {
            return menuNodesFactory.CreateFreeLiveForVideoNode();
        }

        protected override void InitializeControls(Node node)
        {
            base.InitializeControls(node);

            // FindById looks up the button named okBtn in the node just created.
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
            // OkClicked goes first so listeners record the choice before Close arrives.
            OkClicked();
            FireClose();
        }

        protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
        {
            menuNodesFactory.DestroyFreeLiveForVideoNode(node);
        }

        public override void SendEvent(AbstractTouchEvent e)
        {
            base.SendEvent(e);

            // IsAccepted is read after base dispatch, so only touches that dispatch left
            // unaccepted close the screen.
            if (e is TouchEvent && !e.IsAccepted)
                FireClose();
        }
    }
}
