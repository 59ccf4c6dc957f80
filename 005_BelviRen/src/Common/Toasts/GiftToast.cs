/*
 * Toast that shows a count of received lives.
 */
namespace BelviRen.Common.Toasts
{
	using System;
	using Pulse.Actions;
	using Pulse.Events;
	using Pulse.Fsm;
	using Pulse.Scene;

	public class GiftToast : Toast
	{
		double? _gifts;

		public GiftToast(double? gifts) : base(Type.GotLife)
		{
			_gifts = gifts;
		}

		/// <summary>
		/// It does not call base.Apply: it looks up the state name for ToastType, sends that event
		/// to the node's state machine, and keeps that state's EnterAction in _action.
		/// </summary>
		public override void Apply(Node node, AvatarHelper avatar)
		{
			var state = States[(int)ToastType];

			var stateById = node.StateMachine.FindStateById(state);
			node.StateMachine.SendEvent(new ParamEvent<string>(state));

			var lifesGotText = node.FindById<TextRendererNode>("life_got");
			// A null count produces an empty string.
			lifesGotText.EditedLine.Text = _gifts.ToString();

			_action = stateById.EnterAction;
		}
	}
}
