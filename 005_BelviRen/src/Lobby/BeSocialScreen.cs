/*
 * Screen for the social-reward popup. It builds its node through the menu factory and binds the ok
 * button (id "saveBtn"), the close button and the reward text. On a click it raises OkClicked or
 * CloseClicked and then closes itself. DeinitializeControls detaches the same handlers that
 * InitializeControls attached.
 */
namespace BelviRen.Lobby
{
    using Pulse.Scene;
    using System;
    using BelviRen.Menu;

    internal class BeSocialScreen : Screen
    {
        /// <summary>
        /// Both events start with empty handlers, so the screen can raise them before anyone
        /// subscribes.
        /// </summary>
        public event Action OkClicked = () => { };
        public event Action CloseClicked = () => { };
        private ButtonNode _okBtn;
        private ButtonNode _closeBtn;
        private TextRendererNode _reward;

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

            _okBtn = node.FindById<ButtonNode>("saveBtn");
            _closeBtn = node.FindById<ButtonNode>("closeBtn");
            _reward = node.FindById<TextRendererNode>("reward");

            _okBtn.Clicked += OnOkClicked;
            _closeBtn.Clicked += OnCloseClicked;
        }

        /// <summary>
        /// Shows the number as plain ToString text, so 50 becomes "50" with no separators; _reward
        /// is null until InitializeControls has run.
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
