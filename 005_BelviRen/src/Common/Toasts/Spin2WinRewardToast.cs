/*
 * Toast that writes the given reward message into the "reward_name" text after the base setup.
 */
namespace BelviRen.Common.Toasts
{
	using Pulse.Scene;

	class Spin2WinRewardToast : Toast
	{
		private readonly string _message;

		public Spin2WinRewardToast(string message) : base(Type.Spin2WinReward)
		{
			_message = message;
		}

		public override void Apply(Node node, AvatarHelper avatar)
		{
			base.Apply(node, avatar);

			var messageText = node.FindById<TextRendererNode>("reward_name");
			messageText.EditedLine.Text = _message;
		}
	}
}
