/*
 * Spin-to-win toast: after the base state switch, it writes the given message string unchanged
 * into the reward name text node.
 */
using Pulse;
using Pulse.Scene;

namespace BelviRen.Common.Toasts
{
    internal class Spin2WinRewardToast : Toast
    {
        private readonly string _message;

        public Spin2WinRewardToast(string message) : base(Type.Spin2WinReward)
        {
            _message = message;
        }

        public override void Apply(Node node, AvatarHelper avatar)
        {
            base.Apply(node, avatar);
            var text = node.FindById<TextRendererNode>("reward_name");
            text.EditedLine.Text = _message;
        }
    }
}
