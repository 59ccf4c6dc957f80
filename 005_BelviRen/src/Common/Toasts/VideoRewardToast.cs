/*
 * Toast that writes the video reward amount, formatted with ToCommaSeparatedString, into the
 * "reward" text after the base setup.
 */
namespace BelviRen.Common.Toasts
{
	using Pulse.Scene;
	using BelviRen.Utils;

	public class VideoRewardToast : Toast
	{
		int _reward;

		public VideoRewardToast(int reward) : base(Type.VideoReward)
		{
			_reward = reward;
		}

		public override void Apply(Node node, AvatarHelper avatar)
		{
			base.Apply(node, avatar);
			var lifeGotText = node.FindById<TextRendererNode>("reward");
			lifeGotText.EditedLine.Text = _reward.ToCommaSeparatedString();
		}
	}
}
