/*
 * Sells a coin doubler for a gem price taken from ShopConfig: the button shows the cost, and a
 * successful click sets the profile's CoinsLevel to 2, raises Buy and closes the popup.
 */
using System;
using Pulse.Events;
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

			var buyButton = node.FindById<ButtonNode>("buyBtn");
			buyButton.Clicked += OnBuy;

			var diamondText = buyButton.FindById<TextRendererNode>("diamonds");
			diamondText.EditedLine.Text = _shopConfig.DoubleCoins.ToCommaSeparatedString();
		}

		private void OnBuy()
		{
			SoundsCommon.PlayButtonClick();
			// When PayGems returns false, nothing changes and the popup stays open.
			if (_profile.PayGems(_shopConfig.DoubleCoins))
			{
				_profile.CoinsLevel = 2;
				Buy();
				FireClose();
			}
		}

		public void Create(MenuNodesFactory menuNodesFactory, Profile profile, ShopConfig shopConfig)
		{
			// Stored first, because InitializeControls reads _shopConfig to label the button.
			_profile = profile;
			_shopConfig = shopConfig;
			Create(menuNodesFactory, null);
		}
	}
}
