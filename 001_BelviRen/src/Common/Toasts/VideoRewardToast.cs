/*
 * Video reward toast: after the base state switch, it writes the reward into its text node using
 * ToCommaSeparatedString formatting.
 */
using Pulse;
using Pulse.Scene;
using BelviRen.Utils;

namespace BelviRen.Common.Toasts
{
    public class VideoRewardToast : Toast
    {
        private int _reward;

        public VideoRewardToast(int reward) : base(Type.VideoReward)
        {
            _reward = reward;
        }

        public override void Apply(Node node, AvatarHelper avatar)
        {
            base.Apply(node, avatar);
            var textNode = node.FindById<TextRendererNode>("reward");
            textNode.EditedLine.Text = _reward.ToCommaSeparatedString();
        }
    }
}
