/*
 * Counts distance and calls the inherited Reset whenever coins are collected.
 */
namespace BelviRen.Challenge.Missions
{
	internal class AvoidCoinsMission: DistanceMission
	{
	    public AvoidCoinsMission()
            : base(false)
		{
		}

		public override void CoinsCollected(int count)
		{
		    base.CoinsCollected(count);
			Reset();
		}
	}
}
