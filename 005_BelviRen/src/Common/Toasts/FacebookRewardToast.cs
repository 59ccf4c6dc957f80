/*
 * Toast that writes the given reward count into the "diamond_fb_reward" text after the base setup.
 */
namespace BelviRen.Common.Toasts
{
	using Pulse.Scene;

	internal class FacebookRewardToast : Toast
	{
		readonly int _count;

		public FacebookRewardToast(int count) : base(Type.FbReward)
		{
			_count = count;
		}

		public override void Apply(Node node, AvatarHelper avatar)
		{
			base.Apply(node, avatar);

			var countText = node.FindById<TextRendererNode>("diamond_fb_reward");
			// Plain ToString, with no comma formatting.
			countText.EditedLine.Text = _count.ToString();
		}
	}
}
