/*
 * Panel offering free lives: OK refills the profile's lives up to the configured maximum and
 * closes, while the close button or an unaccepted touch only closes. Create stores the currencies
 * config and user holder before building the node, because OnSaveClicked reads both. Button
 * handlers are attached in InitializeControls and detached in DeinitializeControls.
 */
using Pulse.Events;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Lobby.Exchange;
using BelviRen.Menu;
using BelviRen.Play.Hud;
using BelviRen.Social.Services;

namespace BelviRen.Lobby
{
    class FreeLivesPopup : HudSubPanel
    {
        private ButtonNode _save;
        private CurrenciesConfig _currenciesConfig;
        private IUserInfoHolder _userInfoHolder;

        protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
        {
            return menuNodesFactory.CreateFreeLivesNode();
        }

        protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
        {
            menuNodesFactory.DestroyFreeLivesNode(node);
        }

        protected override void InitializeControls(Node node)
        {
            _save = node.FindById<ButtonNode>("okBtn");
            // _close is an inherited field, assigned here so the base close handling has a button.
            _close = node.FindById<ButtonNode>("closeBtn");

            _save.Clicked += OnSaveClicked;
            _close.Clicked += OnCloseClicked;
        }

        protected override void DeinitializeControls(Node node)
        {
            _save.Clicked -= OnSaveClicked;
            _close.Clicked -= OnCloseClicked;
        }

        private void OnSaveClicked()
        {
            SoundsCommon.PlayButtonClick();
            // Adds only the shortfall: MaxLives 5 with 2 lives adds 3, a profile at 5 gets 0, and
            // one above the maximum gets a negative amount.
            var difference = _currenciesConfig.MaxLives - _userInfoHolder.Profile.Lives;
            _userInfoHolder.Profile.AddLives(difference);
            FireClose();
        }

        public void Create(MenuNodesFactory menuNodesFactory, CurrenciesConfig currenciesConfig, TopPanel topPanel, IUserInfoHolder userInfoHolder)
        {
            // The fields are set before the base Create so they are in place once the node and its
            // controls exist.
            _userInfoHolder = userInfoHolder;
            _currenciesConfig = currenciesConfig;
            Create(menuNodesFactory, topPanel);
        }

        public override void SendEvent(AbstractTouchEvent e)
        {
            base.SendEvent(e);

            // Runs after base dispatch, so the buttons get the touch first.
            if (e is TouchEvent && !e.IsAccepted)
                FireClose();
        }

    }
}
