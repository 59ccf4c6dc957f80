/*
 * Screen behind the yes/no popup. It builds its node through the menu factory and takes two
 * buttons that share the id "saveBtn": the first match is yes and the second is no. On a click it
 * raises YesClicked or NoClicked and then closes itself. Both events start with empty handlers, so
 * raising them without subscribers does not throw.
 */
using System;
using Pulse.Scene;
using BelviRen.Menu;

namespace BelviRen.Lobby
{
    internal class AreYouSureScreen : Screen
    {
        public event Action YesClicked = () => { };
        public event Action NoClicked = () => { };
        private ButtonNode _yesBtn;
        private ButtonNode _noBtn;

        public void Create(MenuNodesFactory menuNodesFactory)
        {
            Create(menuNodesFactory, null);
        }

        protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
        {
            return menuNodesFactory.CreateYouSureNode();
        }

        protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
        {
            menuNodesFactory.DestroyYouSureNode(node);
        }

        protected override void InitializeControls(Node node)
        {
            base.InitializeControls(node);

            // Requires at least two matches; the order of this list decides which button means
            // yes.
            var list = node.FindAllById<ButtonNode>("saveBtn");
            _yesBtn = list[0];
            _noBtn = list[1];

            _noBtn.Clicked += OnNoClicked;
            _yesBtn.Clicked += OnYesClicked;
        }

        protected override void DeinitializeControls(Node node)
        {
            _noBtn.Clicked -= OnNoClicked;
            _yesBtn.Clicked -= OnYesClicked;

            base.DeinitializeControls(node);
        }

        private void OnYesClicked()
        {
            YesClicked();
            FireClose();
        }

        private void OnNoClicked()
        {
            NoClicked();
            FireClose();
        }
    }
}
