/*
 * Toast for a collected rival reward that picks the rival's avatar before the base setup.
 */
namespace BelviRen.Common.Toasts
{
	using Pulse.Graphics;
	using Pulse.Scene;

	class RivalRewardCollected : Toast
	{
		readonly int _botId;
		readonly Texture2D _avatar;
		private readonly string _socialId;

		public RivalRewardCollected(int botId, string socialId, Texture2D avatar)
			: base(Type.RivalRewardCollected)
		{
			_botId = botId;
			_avatar = avatar;
			_socialId = socialId;
		}

		public string SocialId
		{
			get { return _socialId; }
		}

		public override void Apply(Node node, AvatarHelper avatar)
		{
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

			base.Apply(node, avatar);
		}
	}
}
