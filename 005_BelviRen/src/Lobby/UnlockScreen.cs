/*
 * Screen announcing that a feature unlocks at a given level. On initialization it writes the level
 * into the "txtlevel" label. It then casts the feature to an int, picks the state name at that
 * index in States and sends it to the node's state machine to pick which variant is shown. OK
 * raises OkClicked and then closes. An unaccepted touch closes without OkClicked, which is how
 * UnlockPopup tells the two apart.
 */
using System;

using Pulse;
using Pulse.Events;
using Pulse.MVC;
using Pulse.Scene;
using Pulse.Content;
using Pulse.Components;

using Pulse.Graphics;
using Pulse.Graphics.Batching;

using BelviRen.Common;
using BelviRen.Menu;

namespace BelviRen.Lobby
{
	internal class UnlockScreen : Screen
    {
		private readonly int _level;
		private readonly LevelsConfig.Feature _feature;

		/// <summary>
		/// Starts with an empty handler, so raising it with no subscribers does not throw.
		/// </summary>
		public event Action OkClicked = () => {};

		/// <summary>
		/// Indexed by (int)_feature, so this order has to match the enum's values. A feature value
		/// outside 0 to 9 throws IndexOutOfRangeException in InitializeControls.
		/// </summary>
		public readonly string[] States = new String[] {
			"Scoreboard",
			"unlockPrice",
			"Continue",
			"challengeUnlock",
			"Boosters",
			"unlockSpin ",
			"Count",
			"UpgradeCarPopup",
			"RewardedVideosAvailableFromLevel",
			"LooserPopup"
		};

		ButtonNode _okBtn;

		public UnlockScreen(LevelsConfig.Feature feature, int level){
			_level = level;
			_feature = feature;
		}

        public void Create(MenuNodesFactory menuNodesFactory)
        {
            Create(menuNodesFactory, null);
        }

        protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
        {
            return menuNodesFactory.CreateUnlockNode();
        }

		protected override void InitializeControls (Node node)
		{
			base.InitializeControls (node);
			
			string stateName = States [(int)_feature];

			TextRendererNode textRenderer = node.FindById<TextRendererNode> ("txtlevel");
			textRenderer.EditedLine.Text = _level.ToString ();
			// The label is filled before the state event is sent to the node.
			node.StateMachine.SendEvent (new ParamEvent<string> (stateName));
			_okBtn = node.FindById<ButtonNode> ("okBtn");
			_okBtn.Clicked += OnOkClicked;
		}

		/// <summary>
		/// Detaches the OK handler added in InitializeControls.
		/// </summary>
		protected override void DeinitializeControls (Node node)
		{
			base.DeinitializeControls (node);

			_okBtn.Clicked -= OnOkClicked;
		}

		void OnOkClicked ()
		{
			// OkClicked goes before FireClose, so listeners learn about OK before they see the
			// close.
			OkClicked ();
			FireClose ();
		}

        protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
        {
            menuNodesFactory.DestroyUnlockNode(node);
        }

        public override void SendEvent(AbstractTouchEvent e)
        {
            base.SendEvent(e);
            // A plain TouchEvent that no control accepted closes the screen without raising
            // OkClicked.
            if (e is TouchEvent && !e.IsAccepted)
                FireClose();
        }
    }
}
