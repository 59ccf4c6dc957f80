/*
 * A screen whose node comes from the factory's message-sent create and destroy pair. Its only
 * control is the button found by id "okBtn", which closes the screen when clicked.
 */
using Pulse.Scene;
using BelviRen.Lobby;
using BelviRen.Menu;

namespace BelviRen.Lanmeza
{
	class MessageSentScreen : BelviRen.Menu.Screen
	{
		ButtonNode _okBtn;

		public void Create(MenuNodesFactory menuNodesFactory)
		{
			base.Create(menuNodesFactory, null);
		}

		protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
		{
			return menuNodesFactory.CreateMessageSentNode();
		}

		protected override void InitializeControls(Node node)
		{
			_okBtn = node.FindById<ButtonNode>("okBtn");
			_okBtn.Clicked += OkButtonClicked;

			base.InitializeControls(node);
		}

		protected override void DeinitializeControls(Node node)
		{
			// Detaching the handler mirrors InitializeControls, so the button of a torn-down node
			// no longer fires Close.
			_okBtn.Clicked -= OkButtonClicked;

			base.DeinitializeControls(node);
		}

		void OkButtonClicked()
		{
			FireClose();
		}

		protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
		{
			menuNodesFactory.DestroyMessageSentNode(node);
		}
	}
}
