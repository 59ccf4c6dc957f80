/*
 * Counts one unit toward the mission each time a daily prize is collected.
 */
using Pulse;

namespace BelviRen.Challenge.Missions.Social
{
	internal class CollectDailyPrize : CollectMission
	{
		public CollectDailyPrize()
			: base(false)
		{
		}

		public override void DailyPrizeCollected()
		{
			base.DailyPrizeCollected();

			Collect(1);
		}
	}
}
