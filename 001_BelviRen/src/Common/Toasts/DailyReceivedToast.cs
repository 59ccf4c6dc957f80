/*
 * Daily prize toast: after the base state switch, it picks the coins or gems picture and writes
 * the received amount as plain text.
 */
using Pulse;
using Pulse.Events;
using Pulse.Scene;

namespace BelviRen.Common.Toasts
{
    internal class DailyReceivedToast : Toast
    {
        private readonly int _coinsCount;
        private readonly bool _isCoins;

        public DailyReceivedToast(int coinsCount, bool isCoins)
            : base(Type.DailyReceived)
        {
            _coinsCount = coinsCount;
            _isCoins = isCoins;
        }

        public override void Apply(Node node, AvatarHelper avatar)
        {
            base.Apply(node, avatar);
            var sprite = node.FindById<TextRendererNode>("coins");
            var htmlNode = node.FindById<Node>("resultPicture");
            // The picture node's state machine gets "coins" or "gems", while the number shown is
            // the same count either way.
            htmlNode.StateMachine.SendEvent(new ParamEvent<string>(_isCoins ? "coins" : "gems"));
            sprite.EditedLine.Text = _coinsCount.ToString();
        }
    }
}
