/*
 * Adds the reported number of invited friends to the collected progress.
 */
namespace BelviRen.Challenge.Missions.Social
{
	internal class InviteFriends : CollectMission
	{
		public InviteFriends()
			: base(false)
		{
		}

		public override void FriendsInvited(int count)
		{
			base.FriendsInvited(count);
			Collect(count);
		}
	}
}
