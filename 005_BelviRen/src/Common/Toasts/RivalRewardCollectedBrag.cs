/*
 * Toast for a collected rival reward that can brag to that rival. Apply picks the rival's avatar
 * and then runs the base setup. A click on the brag button marks the rival as bragged and removes
 * it from the RivalsHolder. It then sends the configured brag message, link and button text to
 * that rival's social id through the social connector.
 */
namespace BelviRen.Common.Toasts
{
	using Pulse.Graphics;
	using Pulse.Scene;
	using Pulse.Utils;
	using BelviRen.Utils;
	using BelviRen.Network.Utils;
	using BelviRen.Play.Configs;
	using BelviRen.Social;
	using BelviRen.Social.Services;

	class RivalRewardCollectedBrag : Toast
	{
		private readonly ISocialConnector _socialConnector;
		private readonly IScoreBoardSocialInfo _scoreBoardSocialInfo;
		private readonly RivalsHolder _rivalsHolder;
		private readonly MessageConfig _messageConfig;
		readonly int _botId;
		readonly Texture2D _avatar;
		readonly string _socialId;

		public RivalRewardCollectedBrag(ISocialConnector socialConnector, RivalsHolder rivalsHolder, IScoreBoardSocialInfo scoreBoardSocialInfo, int botId, string socialId, Texture2D avatar, MessageConfig messageConfig)
			: base(Type.RivalRewardCollectedBrag)
		{
			_botId = botId;
			_avatar = avatar;
			_socialConnector = socialConnector;
			_socialId = socialId;
			_messageConfig = messageConfig;
			_scoreBoardSocialInfo = scoreBoardSocialInfo;
			_rivalsHolder = rivalsHolder;
		}

		public override void OnBragBtnClicked()
		{
			// The bragged state and the removal happen before the send is tried, and they are not
			// undone if the send does not go through.
			_scoreBoardSocialInfo.SetBraggedState(_socialId, Rival.BraggedState.Bragged);
			_rivalsHolder.Remove(_socialId);
			// The message goes to a single recipient, this rival's social id.
			FuncEx.Make(() => _socialConnector.SendMessage(3, _messageConfig.BragMessage, _messageConfig.BragLink, _messageConfig.BragButtonText, new []{_socialId})).
			Try().
			Do();
		}

		public override void Apply(Node node, AvatarHelper avatar)
		{
			// A positive bot id wins over any texture. With no texture, the default MaleNotPassed
			// state is used. The avatar is set before base.Apply.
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
