/*
 * A screen with a single OK button whose node the menu factory builds and destroys. It closes
 * either on OK or on a touch that no control accepted.
 */
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Menu;

namespace BelviRen.Lobby
{
    internal class NoRewardVideosScreen : Screen
    {
        private ButtonNode _okBtn;

        public void Create(MenuNodesFactory menuNodesFactory)
        {
            Create(menuNodesFactory, null);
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

            // Unhooks the handler added in InitializeControls so the button no longer calls into
            // this screen.
            _okBtn.Clicked -= OnOkClicked;    
        }

        private void OnOkClicked()
        {
            FireClose();
        }

        protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
        {
            return menuNodesFactory.CreateNoVideosNode();
        }

        protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
        {
            menuNodesFactory.DestroyNoVideosNode(node);
        }

        public override void SendEvent(AbstractTouchEvent e)
        {
            base.SendEvent(e);

            // Only plain TouchEvent instances count here. A touch that base dispatch left
            // unaccepted closes the screen, so a tap on any spot not handled by a control
            // dismisses it.
            if (e is TouchEvent && !e.IsAccepted)
            {
                FireClose();
            }
        }
    }
}
