/*
 * Toast that applies the base setup and then always shows bot avatar 1.
 */
namespace BelviRen.Common.Toasts
{
	using Pulse.Scene;

	internal class NewChallengeUnlocked : Toast
	{
		public NewChallengeUnlocked() : base(Type.NewChallengeUnlocked)
		{
		}

		public override void Apply(Node node, AvatarHelper avatar)
		{
			base.Apply(node, avatar);
			avatar.SetBotAvatar(1);
		}	
	}
}
