/*
 * HUD sub-panel that shows the car upgrade node and raises Upgrade when its "upgradeBtn" is
 * clicked. Upgrade starts with an empty handler, so a click with no subscribers is harmless.
 * Create only forwards to the base with the top panel.
 */
using Pulse;
using Pulse.Scene;

using BelviRen.Common;
using BelviRen.Menu;
using BelviRen.Play.Hud;

namespace BelviRen.Lobby
{
    class UpgradeCarPopup : HudSubPanel
    {
        public event System.Action Upgrade = () => {};

		public UpgradeCarPopup()
		{
		}
 
		protected override Node CreateNode (MenuNodesFactory menuNodesFactory)
		{
			return menuNodesFactory.CreateUpgradeCarNode ();
		}

		protected override void DestroyNode (MenuNodesFactory menuNodesFactory, Node node)
		{
			node.Dispose ();
		}

		protected override void InitializeControls (Node node)
		{
			base.InitializeControls (node);
			ButtonNode upgrade = node.FindById<ButtonNode> ("upgradeBtn");
			upgrade.Clicked += OnUpgrade;
		}

		void OnUpgrade ()
		{
			Upgrade ();
		}

		public void Create(MenuNodesFactory menuNodesFactory, TopPanel topPanel)
		{
			base.Create (menuNodesFactory, topPanel);
		}
    }
}
