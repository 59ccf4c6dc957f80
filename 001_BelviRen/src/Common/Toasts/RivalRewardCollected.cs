/*
 * Rival-reward-collected toast without a brag button action. It fills the shared avatar and then
 * switches state. SocialId exposes the identifier it was built with.
 */
using Pulse;
using Pulse.Graphics;
using Pulse.Scene;

namespace BelviRen.Common.Toasts
{
    internal class RivalRewardCollected : Toast
    {
        private readonly int _botId;
        private readonly Texture2D _avatar;
        private readonly string _socialId;

        public string SocialId
        {
            get { return _socialId; }
        }

        public RivalRewardCollected(int botId, string socialId, Texture2D avatar) : base(Type.RivalRewardCollected)
        {
            _botId = botId;
            _avatar = avatar;
            _socialId = socialId;
        }

        public override void Apply(Node node, AvatarHelper avatar)
        {
            // The avatar is chosen in priority order. A positive bot id wins, then a non-null
            // texture, then the MaleNotPassed state. All of this happens before the base state
            // switch.
            if (_botId > 0)
            {
                avatar.SetBotAvatar(_botId);
            }
            else if (_avatar != null)
            {
                avatar.SetTexture(_avatar);
            }
            else
            {
                avatar.SetState(AvatarHelper.State.MaleNotPassed);
            }

            base.Apply(node, avatar);
        }
    }


}
