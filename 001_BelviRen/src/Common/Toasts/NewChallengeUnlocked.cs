/*
 * New-challenge toast: after the base state switch, it shows bot avatar 1 in the shared avatar
 * helper.
 */
using Pulse;
using Pulse.Scene;

namespace BelviRen.Common.Toasts
{
    internal class NewChallengeUnlocked : Toast
    {
        public NewChallengeUnlocked() : base(Type.NewChallengeUnlocked)
        {
        }

        public override void Apply(Node node, AvatarHelper avatar)
        {
            base.Apply(node, avatar);
            avatar.SetBotAvatar(1);
        }
    }
}
