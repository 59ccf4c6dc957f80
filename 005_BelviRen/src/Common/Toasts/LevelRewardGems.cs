/*
 * Toast that writes the level reward gem amount, formatted with ToCommaSeparatedString, into the
 * "dimond_level_reward" text after the base setup.
 */
namespace BelviRen.Common.Toasts
{
	using Pulse.Scene;
	using BelviRen.Utils;

	class LevelRewardGems : Toast
	{
		private readonly int _gems;

		public LevelRewardGems(int gems) : base(Type.LevelRewardDiamonds)
		{
			_gems = gems;
		}

		public override void Apply(Node node, AvatarHelper avatar)
		{
			base.Apply(node, avatar);

			var lifeGotText = node.FindById<TextRendererNode>("dimond_level_reward");
			lifeGotText.EditedLine.Text = _gems.ToCommaSeparatedString();
		}
	}
}
