/*
 * Adds one to the collected count for each avoided rocket, using the caller's oneGame setting.
 */
namespace BelviRen.Challenge.Missions {
	
	internal class AvoidRocketsMission: CollectMission
	{

	    public AvoidRocketsMission(bool oneGame) : base(oneGame)
		{
		}

		public override void RocketAvoided()
		{
		    base.RocketAvoided();
			Collect(1);
		}
	}

}
