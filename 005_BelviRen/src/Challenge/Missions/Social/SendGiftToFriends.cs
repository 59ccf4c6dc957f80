/*
 * Adds the count passed to the gift-request event to the collected progress.
 */
namespace BelviRen.Challenge.Missions.Social
{
	internal class SendGiftToFriends : CollectMission
	{
		public SendGiftToFriends()
			: base(false)
		{
		}

		public override void FriendsAskedForGifts(int count)
		{
			base.FriendsAskedForGifts(count);

			Collect(count);
		}
	}
}
