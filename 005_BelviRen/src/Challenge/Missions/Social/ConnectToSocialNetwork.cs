/*
 * Completes by polling: on each Update call while the user holder reports social mode and the
 * mission is not done, one unit is collected.
 */
namespace BelviRen.Challenge.Missions.Social
{
	using Pulse;
	using BelviRen.Social.Services;

	internal class ConnectToSocialNetwork : CollectMission
	{
		private readonly IUserInfoHolder _userInfoHolder;

		public ConnectToSocialNetwork(IUserInfoHolder userInfoHolder)
			: base(false)
		{
			_userInfoHolder = userInfoHolder;
		}

		public override void Update(GameTime time)
		{
			base.Update(time);

			if (_userInfoHolder.IsSocialMode && !IsDone)
			{
				Collect(1);
			}
		}
	}
}
