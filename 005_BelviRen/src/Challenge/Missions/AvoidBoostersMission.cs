/*
 * Counts distance toward the target and calls the inherited Reset each time any booster is
 * collected.
 */
using BelviRen.Play.Boosters;

namespace BelviRen.Challenge.Missions
{
	internal class AvoidBoostersMission: DistanceMission
	{
        public AvoidBoostersMission()
            : base(true)
		{
		}

		public override void BoosterCollected(Booster.Type type)
		{
		    base.BoosterCollected(type);
			Reset();
		}
	}
}
