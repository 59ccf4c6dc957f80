/*
 * HUD sub-panel offering a car upgrade. Its node comes from the factory and is disposed directly
 * on destroy. The upgrade button raises the Upgrade event.
 */
using System;
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Menu;
using BelviRen.Menu.Screens;
using BelviRen.Play.Hud;

namespace BelviRen.Lobby
{
    class UpgradeCarPopup : HudSubPanel
    {
        public event Action Upgrade = () => {};

        protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
        {
            return menuNodesFactory.CreateUpgradeCarNode();
        }

        /// <summary>
        /// The node is released with Dispose here rather than through a factory destroy call.
        /// </summary>
        protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
        {
            node.Dispose();
        }

        protected override void InitializeControls(Node node)
        {
            base.InitializeControls(node);
            var upgradeBtn = node.FindById<ButtonNode>("upgradeBtn");
            upgradeBtn.Clicked += OnUpgrade;
        }

        void OnUpgrade()
        {
            Upgrade();
        }

        /// <summary>
        /// Public entry point that passes the top panel through to the base Create.
        /// </summary>
        public void Create(MenuNodesFactory menuNodesFactory, TopPanel topPanel)
        {
            base.Create(menuNodesFactory, topPanel);
        }
    }
}
