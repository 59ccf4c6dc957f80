/*
 * Rival reward toast without bragging. After the base state switch, it writes the gem amount as
 * plain text and then sets the avatar from a bot id, a texture or a default state.
 */
using Pulse;
using Pulse.Graphics;
using Pulse.Scene;

namespace BelviRen.Common.Toasts
{
    internal class RivalRewardToast : Toast
    {
        private readonly int _gems;
        private readonly int _botId;
        private readonly Texture2D _avatar;

        public RivalRewardToast(int gems, int botId, Texture2D avatar): base(Type.Rival)
        {
            _gems = gems;
            _botId = botId;
            _avatar = avatar;
        }

        public override void Apply(Node node, AvatarHelper avatar)
        {
            base.Apply(node, avatar);
            var gemsNode = node.FindById<TextRendererNode>("dimond_rival_reward");
            gemsNode.EditedLine.Text = _gems.ToString();
            // A positive bot id takes precedence over any texture. With neither a bot id nor a
            // texture, MaleNotPassed is shown. For example, botId 0 with a null avatar ends in
            // MaleNotPassed.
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
        }
    }
}
