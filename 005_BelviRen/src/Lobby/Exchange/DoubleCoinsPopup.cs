/*
 * Offers a one-off gem purchase that doubles coin income: Create stores the profile and shop
 * config and builds the node, InitializeControls labels the buy button with the DoubleCoins gem
 * cost, and a click spends those gems.
 */
using System;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Lobby.Shop;
using BelviRen.Menu;
using BelviRen.Utils;

namespace BelviRen.Lobby.Exchange
{
	internal class DoubleCoinsPopup : Screen
	{
		public event Action Buy;
		private Profile _profile;
		private ShopConfig _shopConfig;

		#region implemented abstract members of Screen

		protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
		{
			return menuNodesFactory.CreateDoubleCoinsNode();
		}

		protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
		{
			node.Dispose();
		}

		protected override void InitializeControls(Node node)
		{
			base.InitializeControls(node);
			var buy = node.FindById<ButtonNode>("buyBtn");
			buy.Clicked += OnBuy;
			var doubleCoinsText = buy.FindById<TextRendererNode>("diamonds");
			doubleCoinsText.EditedLine.Text = _shopConfig.DoubleCoins.ToCommaSeparatedString();
		}

		private void OnBuy()
		{
			SoundsCommon.PlayButtonClick();
			// Only a successful gem payment sets CoinsLevel to 2, raises Buy and closes; otherwise
			// the popup stays open.
			if (_profile.PayGems(_shopConfig.DoubleCoins))
			{
				_profile.CoinsLevel = 2;
				Buy();
				FireClose();
			}
		}

		#endregion

		public void Create(MenuNodesFactory menuNodesFactory, Profile profile, ShopConfig shopConfig)
		{
			_profile = profile;
			_shopConfig = shopConfig;
			Create(menuNodesFactory, null);
		}
	}
}
