/*
 * A menu screen that displays a won reward. The popup node comes from the factory and goes back to
 * it on destroy. InitializeControls looks up the OK button, the wheel and the three reward text
 * fields by id. SetReward reads those fields, so InitializeControls must have run before it is
 * called. Pressing OK raises OkClicked and then closes the screen.
 */
using Pulse;
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Menu;
using BelviRen.Menu.Screens;
using System;
using BelviRen.Utils;

namespace BelviRen.Common
{
	internal class WinScreen : Menu.Screen 
	{
        private ButtonNode _okBtn;
        private Node _wheel;
        private TextRendererNode _lifesText;
        private TextRendererNode _coinsText;
        private TextRendererNode _gemsText;

        public event Action OkClicked = () => { };

	    public void Create(MenuNodesFactory menuNodesFactory)
		{
			Create(menuNodesFactory, null);
		}

		protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
		{
			return menuNodesFactory.CreateYouWonPopup();
		}

		protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
		{
			menuNodesFactory.DestroyYouWonPopup(node);
		}

	    protected override void InitializeControls(Node node)
	    {
	        base.InitializeControls(node);
            _okBtn = node.FindById<ButtonNode>("okBtn");
	        _lifesText = node.FindById<TextRendererNode>("helmet");
	        _coinsText = node.FindById<TextRendererNode>("boosterCoins");
	        _gemsText = node.FindById<TextRendererNode>("boosterGems");
	        _wheel = node.FindById<Node>("wheel");
	        _okBtn.Clicked += OnOkClicked;
	    }

	    public void SetReward(RewardType type, int value)
        {
            // The wheel's state machine gets the reward type's description as its event, so it
            // shows that type's state; only the one text field matching the type is then written,
            // and the others keep their content.
            _wheel.StateMachine.SendEvent(new ParamEvent<string>(type.GetDescription()));
            if (type == RewardType.Coins)
                _coinsText.EditedLine.Text = value.ToString();
            if (type == RewardType.Lifes)
                _lifesText.EditedLine.Text = value.ToString();
            if (type == RewardType.Gems)
                _gemsText.EditedLine.Text = value.ToString();
	    }

		protected override void DeinitializeControls(Node node)
		{
			// Unhooks the handler before the base teardown so the button no longer reaches this
			// screen once its node is gone.
			_okBtn.Clicked -= OnOkClicked;
			base.DeinitializeControls(node);
		}

		void OnOkClicked()
		{
			// Listeners hear OkClicked before FireClose, while the screen is still in place.
			OkClicked();
			FireClose();
		}
	}
}
