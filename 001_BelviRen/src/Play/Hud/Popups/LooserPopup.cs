/*
 * Shows a randomly picked taunt image after a lost round and plays the matching sound. The popup
 * closes itself once the enter action of the popup root's "anim" state reports done.
 */
using BelviRen.Common;
using BelviRen.Lobby;
using BelviRen.Menu;
using BelviRen.Puzzles;
using BelviRen.Puzzles.Boards;
using BelviRen.Utils;
using Pulse.Scene;
using Pulse.Fsm;

namespace BelviRen.Play.Hud.Popups
{
	public class LooserPopup : HudSubPanel
	{
		public readonly string[] States = new string[] { "again", "pathetick", "seriosly", "justQuit", "moveIt", "loser" };

		public void Create(MenuNodesFactory menuNodesFactory, TopPanel topPanel)
		{
			base.Create(menuNodesFactory, topPanel);
		}

		protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
		{
			return menuNodesFactory.GetLooserPopupNode();
		}

		protected override void InitializeControls(Node node)
		{
			Node imageHolder = node.FindById<Node>("imageStates");
			// A single index selects both the image state and the sound, so the two always match.
			int index = RandomGenerator.Next(0, States.Length);
			imageHolder.StateMachine.SendEvent(new Pulse.Events.ParamEvent<string>(States[index]));

			Node popupsRoot = node.FindById<Node>("popups");

			BaseState state = popupsRoot.StateMachine.FindStateById<BaseState>("anim");
			// Closing is tied to the end of the enter animation. DeinitializeControls looks the
			// same state up again to detach this handler.
			state.EnterAction.Done += FireClose;

			GameSounds.PlayLooserSound(States[index]);

			base.InitializeControls(node);
		}

		protected override void DeinitializeControls(Node node)
		{
			Node popupsRoot = node.FindById<Node>("popups");

			BaseState state = popupsRoot.StateMachine.FindStateById<BaseState>("anim");
			state.EnterAction.Done -= FireClose;

			base.DeinitializeControls(node);
		}

		protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
		{
			menuNodesFactory.DestroyLooserPopupNode(node);
		}
	}
}
