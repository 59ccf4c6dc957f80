/*
 * Shows a two-button confirmation dialog built by the menu factory and turns its clicks into
 * YesClicked or NoClicked, each followed by the base Close event. Both buttons share the id
 * "saveBtn", so only their order in the node tree tells them apart. Handlers are attached in
 * InitializeControls and removed in DeinitializeControls, so the base Create and Destroy must
 * bracket the screen's use.
 */
using System;
using Pulse.Scene;
using BelviRen.Menu;

namespace BelviRen.Lobby
{
    class AreYouSureScreen : Screen
    {
        ButtonNode _yesBtn, _noBtn;

        public event Action YesClicked = () => { };
        public event Action NoClicked = () => { };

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
            // The first match found is taken as yes and the second as no.
            var btns = node.FindAllById<ButtonNode>("saveBtn");
            _yesBtn = btns[0];
            _noBtn = btns[1];
            _noBtn.Clicked += OnNoClicked;
            _yesBtn.Clicked += OnYesClicked;
        }

        protected override void DeinitializeControls(Node node)
        {
            _noBtn.Clicked -= OnNoClicked;
            _yesBtn.Clicked -= OnYesClicked;
            base.DeinitializeControls(node);
        }

        void OnYesClicked()
        {
            // The answer is raised before Close, so listeners learn the choice before any close
            // handling runs.
            YesClicked();
            FireClose();
        }

        void OnNoClicked()
        {
            NoClicked();
            FireClose();
        }
    }
}
