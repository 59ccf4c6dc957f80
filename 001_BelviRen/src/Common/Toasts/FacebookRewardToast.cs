/*
 * Facebook reward toast: after the base state switch, it writes the reward count as plain ToString
 * text into its diamond text node.
 */
using Pulse;
using Pulse.Scene;

namespace BelviRen.Common.Toasts
{
    internal class FacebookRewardToast : Toast
    {
        private readonly int _count;

        public FacebookRewardToast(int count): base(Type.FbReward)
        {
            _count = count;
        }

        public override void Apply(Node node, AvatarHelper avatar)
        {
            base.Apply(node, avatar);
            var sprite = node.FindById<TextRendererNode>("diamond_fb_reward");
            sprite.EditedLine.Text = _count.ToString();
        }
    }
}
