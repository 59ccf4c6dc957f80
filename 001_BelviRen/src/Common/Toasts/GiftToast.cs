/*
 * Lives toast: it repeats the base state switch itself instead of calling base.Apply, so the count
 * text is filled before the enter action that IsDone polls is captured.
 */
using System;
using Pulse;
using Pulse.Events;
using Pulse.Fsm;
using Pulse.Scene;

namespace BelviRen.Common.Toasts
{
    public class GiftToast : Toast
    {
        private double? _gifts;

        public GiftToast(double? gifts) : base(Type.GotLife)
        {
            _gifts = gifts;
        }

        public override void Apply(Node node, AvatarHelper avatar)
        {
            var stateName = States[(int) ToastType];
            var state = node.StateMachine.FindStateById(stateName);
            node.StateMachine.SendEvent(new ParamEvent<String>(stateName));
            var sprite = node.FindById<TextRendererNode>("life_got");
            // A null count shows as an empty string, because Nullable ToString returns that when
            // there is no value.
            sprite.EditedLine.Text = _gifts.ToString();
            _action = state.EnterAction;
        }
    }
}
