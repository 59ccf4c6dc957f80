/*
 * Toast that puts a mission description into the "coins_complete" text after the base setup.
 */
namespace BelviRen.Common.Toasts
{
	using Pulse.Scene;

	internal class MissionCompleteToast : Toast
	{
		readonly string _description;

		public MissionCompleteToast(string description) : base(Type.MissionCompleted)
		{
			_description = description;
		}

		public override void Apply(Node node, AvatarHelper avatar)
		{
			base.Apply(node, avatar);

			var lifeGotText = node.FindById<TextRendererNode>("coins_complete");
			lifeGotText.EditedLine.Text = _description;
		}
	}
}
