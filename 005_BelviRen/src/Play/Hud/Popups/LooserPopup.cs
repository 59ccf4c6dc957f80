/*
 * Shows a loser popup with one of six image states picked at random, plays the sound named by that
 * same state and closes itself when the popups node's anim state finishes its enter action.
 * DeinitializeControls looks up that state again to remove the close subscription.
 */
using Pulse.Scene;
using Pulse.Events;
using static Pulse.Game;
using Pulse.Fsm;
using BelviRen.Menu;
using BelviRen.Utils;
using BelviRen.Network;
using BelviRen.Network.Utils;
using BelviRen.Lobby;
using BelviRen.Common;
using BelviRen.Social;
using BelviRen.Common.Social.Analytics.Events;
using BelviRen.Common.Social;

namespace BelviRen.Play.Hud.Popups
{
	public class LooserPopup : HudSubPanel
	{
		/// <summary>
		/// Each name is sent as an event to imageStates and passed to PlayLooserSound with the same
		/// index, so the picture and sound use the same name.
		/// </summary>
		public readonly string[] States =
		{
			"again",
			"pathetick",
			"seriosly",
			"justQuit",
			"moveIt",
			"loser"
		};

		public void Create(MenuNodesFactory menuNodesFactory, TopPanel topPanel) {
			base.Create(menuNodesFactory, topPanel);
		}

		protected override Node CreateNode(MenuNodesFactory menuNodesFactory) {
			return menuNodesFactory.GetLooserPopupNode();
		}

		protected override void InitializeControls(Node node) {
			var imageState = node.FindById("imageStates");
			var randomIndex = RandomGenerator.Next(0, States.Length);
			imageState.StateMachine.SendEvent(new ParamEvent<string>(States[randomIndex]));

			var popup = node.FindById<Node>("popups");
			var anim = popup.StateMachine.FindStateById<BaseState>("anim");
			anim.EnterAction.Done += FireClose;
			
			GameSounds.PlayLooserSound(States[randomIndex]);

			base.InitializeControls(node);
		}

		protected override void DeinitializeControls(Node node) {
			var popup = node.FindById<Node>("popups");
			var anim = popup.StateMachine.FindStateById<BaseState>("anim");
			anim.EnterAction.Done -= FireClose;

			base.DeinitializeControls(node);
		}

		protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node) {
			menuNodesFactory.DestroyLooserPopupNode(node);
		}
	}
}
