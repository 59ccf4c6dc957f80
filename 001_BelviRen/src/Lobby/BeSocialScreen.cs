/*
 * Screen built from the factory's be-social node that shows a reward number and reports its OK and
 * close buttons as OkClicked and CloseClicked, each followed by the base Close event. Handlers are
 * hooked after the base InitializeControls and unhooked before the base DeinitializeControls.
 */
using System;
using Pulse.Scene;
using BelviRen.Menu;

namespace BelviRen.Lobby
{
    class BeSocialScreen : Screen
    {
        ButtonNode _okBtn;
        ButtonNode _closeBtn;
        TextRendererNode _reward;

        public event Action OkClicked = () => { };
        public event Action CloseClicked = () => { };

        public void Create(MenuNodesFactory menuNodesFactory)
        {
            Create(menuNodesFactory, null);
        }

        protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
        {
            return menuNodesFactory.CreateBeSocialNode();
        }

        protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
        {
            menuNodesFactory.DestroyBeSocialNode(node);
        }

        protected override void InitializeControls(Node node)
        {
            base.InitializeControls(node);
            // The OK button is looked up by the id "saveBtn".
            _okBtn = node.FindById<ButtonNode>("saveBtn");
            _closeBtn = node.FindById<ButtonNode>("closeBtn");
            _reward = node.FindById<TextRendererNode>("reward");
            _okBtn.Clicked += OnOkClicked;
            _closeBtn.Clicked += OnCloseClicked;
        }

        /// <summary>
        /// Must be called after Create, because _reward is only looked up during
        /// InitializeControls.
        /// </summary>
        public void SetReward(int reward)
        {
            _reward.EditedLine.Text = reward.ToString();
        }

        protected override void DeinitializeControls(Node node)
        {
            _okBtn.Clicked -= OnOkClicked;
            _closeBtn.Clicked -= OnCloseClicked;
            base.DeinitializeControls(node);
        }

        void OnOkClicked()
        {
            OkClicked();
            FireClose();
        }

        void OnCloseClicked()
        {
            CloseClicked();
            FireClose();
        }
    }
}
