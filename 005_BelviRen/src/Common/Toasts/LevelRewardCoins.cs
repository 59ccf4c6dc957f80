/*
 * Toast that writes the level reward coin amount, formatted with ToCommaSeparatedString, into the
 * "coins" text after the base setup.
 */
namespace BelviRen.Common.Toasts
{
	using Pulse.Scene;
	using BelviRen.Common.Portable.Common.Toasts;
	using BelviRen.Utils;

	class LevelRewardCoins : Toast
	{
		private readonly int _coins;

		public LevelRewardCoins(int coins) : base(Type.LevelRewardCoins)
		{
			_coins = coins;
		}

		public override void Apply(Node node, AvatarHelper avatar)
		{
			base.Apply(node, avatar);

			var lifeGotText = node.FindById<TextRendererNode>("coins");
			lifeGotText.EditedLine.Text = _coins.ToCommaSeparatedString();
		}
	}
}
