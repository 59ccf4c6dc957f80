/*
 * Toast for a rival reward that shows the gem amount and the rival's avatar and offers a brag
 * button. Apply runs the base setup first, then writes the gems and sets the avatar. A click on
 * the brag button marks the rival as bragged and removes it from the RivalsHolder. It then sends
 * the configured brag message, link and button text to that rival.
 */
namespace BelviRen.Common.Toasts
{
	using Pulse.Graphics;
	using Pulse.Scene;
	using Pulse.Utils;
	using BelviRen.Network.Utils;
	using BelviRen.Play.Configs;
	using BelviRen.Social;
	using BelviRen.Social.Services;

	class RivalRewardToastBrag : Toast
	{
		private readonly ISocialConnector _socialConnector;
		private readonly IScoreBoardSocialInfo _scoreBoardSocialInfo;
		private readonly RivalsHolder _rivalsHolder;
		private readonly MessageConfig _messageConfig;
		readonly int _gems;
		readonly int _botId;
		readonly Texture2D _avatar;
		readonly string _socialId;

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
			base.Apply(node, avatar);

			var gemsText = node.FindById<TextRendererNode>("dimond_rival_reward");
			// Plain ToString, with no comma formatting.
			gemsText.EditedLine.Text = _gems.ToString();

			// A positive bot id wins over any texture. With no texture, the default MaleNotPassed
			// state is used.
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
