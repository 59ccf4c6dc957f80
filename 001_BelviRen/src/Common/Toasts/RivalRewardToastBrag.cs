/*
 * Rival reward toast with bragging. It shows the gem amount and the rival avatar like
 * RivalRewardToast. On a forwarded brag click it records the rival as bragged, removes it from
 * RivalsHolder and sends the configured brag message to the stored social id.
 */
using Pulse;
using Pulse.Graphics;
using Pulse.Scene;
using BelviRen.Play.Configs;
using BelviRen.Social;
using BelviRen.Social.Services;

namespace BelviRen.Common.Toasts
{
    internal class RivalRewardToastBrag : Toast
    {
        private readonly ISocialConnector _socialConnector;
        private readonly IScoreBoardSocialInfo _scoreBoardSocialInfo;
        private readonly RivalsHolder _rivalsHolder;
        private readonly MessageConfig _messageConfig;
        private readonly int _gems;
        private readonly int _botId;
        private readonly Texture2D _avatar;
        private readonly string _socialId;

        public RivalRewardToastBrag(ISocialConnector socialConnector, RivalsHolder rivalsHolder, IScoreBoardSocialInfo scoreBoardSocialInfo, int gems, int botId, string socialId, Texture2D avatar, MessageConfig messageConfig)
            : base(Type.RivalBrag)
        {
            _gems = gems;
            _botId = botId;
            _avatar = avatar;
            _socialConnector = socialConnector;
            _socialId = socialId;
            _messageConfig = messageConfig;
            _scoreBoardSocialInfo = scoreBoardSocialInfo;
            _rivalsHolder = rivalsHolder;
        }

        /// <summary>
        /// Called by ToastsSystem after it disables the brag button. The order is: bragged state
        /// first, then removal from the holder, then the message send. ToastsSystem enqueues
        /// MessageSentToast once this returns.
        /// </summary>
        public override void OnBragBtnClicked()
        {
            _scoreBoardSocialInfo.SetBraggedState(_socialId, Rival.BraggedState.Bragged);
            _rivalsHolder.Remove(_socialId);
            _socialConnector.SendMessageAsync(3, _messageConfig.BragMessage, _messageConfig.BragLink,
                _messageConfig.BragButtonText, _socialId);
        }

        public override void Apply(Node node, AvatarHelper avatar)
        {
            base.Apply(node, avatar);
            var gemsNode = node.FindById<TextRendererNode>("dimond_rival_reward");
            gemsNode.EditedLine.Text = _gems.ToString();
            // Unlike the collected variants, the avatar is set after base.Apply here. Priority is
            // the same: a positive bot id, then a texture, then MaleNotPassed.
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
