/*
 * Confirmation popup that shows the skip cost and, on OK, tries to take that many coins from the
 * profile. Skip and then Close are raised only when the payment succeeds. Create stores the
 * profile and the cost before the base Create, because InitializeControls writes the cost into the
 * "skip_coins" text.
 */
using System;
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Menu;
using BelviRen.Utils;

namespace BelviRen.Lobby.Challenge
{
    internal class SkipChallengePopup : Screen
    {
        public event Action Skip = () => { };
        int _skipCost;
        BelviRen.Common.Profile _profile;

        protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
        {
            return menuNodesFactory.CreateSkipChallenge();
        }

        protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
        {
            menuNodesFactory.DestroySkipChallenge(node);
        }

        protected override void InitializeControls(Node node)
        {
            var okBtn = node.FindById<ButtonNode>("okBtn");
            okBtn.Clicked += OnSkipClicked;
            var skipCostNode = node.FindById<TextRendererNode>("skip_coins");
            skipCostNode.EditedLine.Text = _skipCost.ToCommaSeparatedString();
            base.InitializeControls(node);
        }

        void OnSkipClicked()
        {
            BelviRen.Common.SoundsCommon.PlayButtonClick();
            // If the profile cannot pay, nothing is raised and the popup stays open.
            if (_profile.PayCoins(_skipCost))
            {
                Skip();
                FireClose();
            }
        }

        public void Create(MenuNodesFactory menuNodesFactory, Common.Profile profile, int skipCost)
        {
            _profile = profile;
            _skipCost = skipCost;
            Create(menuNodesFactory, null);
        }
    }
}
