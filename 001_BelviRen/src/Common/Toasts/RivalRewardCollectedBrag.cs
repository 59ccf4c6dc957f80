/*
 * Rival-reward-collected toast with bragging. It shows the rival's avatar like
 * RivalRewardCollected, and when ToastsSystem forwards a brag click it marks the rival as bragged,
 * drops it from RivalsHolder and sends the configured brag message to that social id.
 */
using Pulse;
using Pulse.Graphics;
using Pulse.Scene;
using BelviRen.Play.Configs;
using BelviRen.Social;
using BelviRen.Social.Services;

namespace BelviRen.Common.Toasts
{
    internal class RivalRewardCollectedBrag : Toast
    {
        private readonly ISocialConnector _socialConnector;
        private readonly IScoreBoardSocialInfo _scoreBoardSocialInfo;
        private readonly RivalsHolder _rivalsHolder;
        private readonly MessageConfig _messageConfig;
        private readonly int _botId;
        private readonly Texture2D _avatar;
        private readonly string _socialId;

        public RivalRewardCollectedBrag(ISocialConnector socialConnector, RivalsHolder rivalsHolder, IScoreBoardSocialInfo scoreBoardSocialInfo, int botId, string socialId, Texture2D avatar, MessageConfig messageConfig) : base(Type.RivalRewardCollectedBrag)
        {
            _botId = botId;
            _avatar = avatar;
            _socialConnector = socialConnector;
            _socialId = socialId;
            _messageConfig = messageConfig;
            _scoreBoardSocialInfo = scoreBoardSocialInfo;
            _rivalsHolder = rivalsHolder;
        }

        /// <summary>
        /// Runs from ToastsSystem.OnBragBtnClicked after the button has been disabled. The bragged
        /// state is recorded and the rival removed before the message is sent. ToastsSystem queues
        /// a MessageSentToast right after this returns, whatever the send outcome.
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
            // Priority: a positive bot id first, then a non-null texture, then the MaleNotPassed
            // fallback. It runs before base.Apply.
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
