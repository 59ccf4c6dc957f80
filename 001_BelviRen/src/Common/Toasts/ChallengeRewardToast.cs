/*
 * Challenge reward toast: it switches state through the base Apply, then writes the reward as
 * plain ToString text into its reward text node.
 */
using Pulse;
using Pulse.Scene;

namespace BelviRen.Common.Toasts
{
    internal class ChallengeRewardToast : Toast
    {
        private readonly int _reward;

        public ChallengeRewardToast(int reward) : base(Type.ChallengeReward)
        {
            _reward = reward;
        }

        public override void Apply(Node node, AvatarHelper avatar)
        {
            base.Apply(node, avatar);
            var gemsNode = node.FindById<TextRendererNode>("dimond_challenge_reward");
            gemsNode.EditedLine.Text = _reward.ToString();
        }
    }
}
