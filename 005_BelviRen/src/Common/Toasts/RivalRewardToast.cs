/*
 * Toast for a rival reward that shows the gem amount and the rival's avatar.
 */
namespace BelviRen.Common.Toasts
{
    using Pulse.Graphics;
    using Pulse.Scene;

    class RivalRewardToast : Toast
    {
        readonly int _gems;
		readonly int _botId;
        readonly Texture2D _avatar;

        public RivalRewardToast(int gems, int botId, Texture2D avatar)
            : base(Type.Rival)
        {
            _gems = gems;
			_botId = botId;
            _avatar = avatar;
        }

        public override void Apply(Node node, AvatarHelper avatar)
        {
            base.Apply(node, avatar);

            var gemsText = node.FindById<TextRendererNode>("dimond_rival_reward");
            // Plain ToString, with no comma formatting.
            gemsText.EditedLine.Text = _gems.ToString();

			// The avatar is set after base.Apply. A positive bot id wins over any texture, and
			// with no texture the default MaleNotPassed state is used.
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
