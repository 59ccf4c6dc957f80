/*
 * Weekly reward toast: after the base state switch, it writes the gem amount into the scoreboard
 * text node, formatted through ToCommaSeparatedString rather than plain ToString.
 */
using Pulse;
using Pulse.Scene;
using BelviRen.Common.Toasts;
using BelviRen.Utils;


namespace BelviRen.Common.Portable.Common.Toasts
{
    internal class WeeklyRewardToast : Toast
    {
        private readonly int _gems;

        public WeeklyRewardToast(int gems) : base(Type.WeeklyReward)
        {
            _gems = gems;
        }

        public override void Apply(Node node, AvatarHelper avatar)
        {
            base.Apply(node, avatar);
            var gemsNode = node.FindById<TextRendererNode>("dimond_scoreboard");
            gemsNode.EditedLine.Text = _gems.ToCommaSeparatedString();
        }
    }
}
