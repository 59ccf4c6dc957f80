/*
 * Toast that shows the weekly reward gem count on its node after the base setup runs.
 */
namespace BelviRen.Common.Portable.Common.Toasts
{
	using Pulse.Scene;
	using BelviRen.Common.Toasts;
	using BelviRen.Utils;

	class WeeklyRewardToast : Toast
	{
		private readonly int _gems;

		public WeeklyRewardToast(int gems) : base(Type.WeeklyReward)
		{
			_gems = gems;
		}

		public override void Apply(Node node, AvatarHelper avatar)
		{
			base.Apply(node, avatar);

			var gemsText = node.FindById<TextRendererNode>("dimond_scoreboard");
			// The gem count is formatted with ToCommaSeparatedString.
			gemsText.EditedLine.Text = _gems.ToCommaSeparatedString();
		}
	}
}
