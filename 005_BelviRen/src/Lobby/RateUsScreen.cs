/*
 * A rate-us screen with OK and close buttons. Each click first raises its own public event and
 * then calls FireClose, so subscribers learn which button was chosen before the close
 * notification. Both events start with an empty handler, so raising them works even with no
 * subscribers.
 */
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Menu;

namespace BelviRen.Lobby
{
    class RateUsScreen : Screen
    {
        private ButtonNode _okBtn;
        private ButtonNode _closeBtn;

        public event System.Action OkClicked = () => { };
        public event System.Action CloseClicked = () => { };

        public void Create(MenuNodesFactory menuNodesFactory)
        {
            Create(menuNodesFactory, null);
        }

        protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
        {
            return menuNodesFactory.CreateRateUsNode();
        }

        protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
        {
            menuNodesFactory.DestroyRateUsNode(node);
        }

        protected override void InitializeControls(Node node)
        {
            base.InitializeControls(node);

            // Both ids must exist in the node built by CreateRateUsNode. Handlers are wired on
            // each InitializeControls and removed in DeinitializeControls, which keeps
            // subscriptions balanced.
            _okBtn = node.FindById<ButtonNode>("okBtn");
            _closeBtn = node.FindById<ButtonNode>("closeBtn");

            _okBtn.Clicked += OnOkClicked;
            _closeBtn.Clicked += OnCloseClicked;
        }

        protected override void DeinitializeControls(Node node)
        {
            // Handlers are detached before base deinitialization, the reverse of the order used in
            // InitializeControls.
            _okBtn.Clicked -= OnOkClicked;
            _closeBtn.Clicked -= OnCloseClicked;

            base.DeinitializeControls(node);
        }

        private void OnOkClicked()
        {
            OkClicked();
            FireClose();
        }

        private void OnCloseClicked()
        {
            CloseClicked();
            FireClose();
        }
    }
}
