/*
 * Adds every collected coin amount to the count, for example 5 for a pickup worth 5.
 */
namespace BelviRen.Challenge.Missions
{
	internal class CollectCoinsMission: CollectMission
	{

	    public CollectCoinsMission(bool oneGame)
            : base(oneGame)
		{
		}

		public override void CoinsCollected(int count)
		{
		    base.CoinsCollected(count);

			Collect(count);
		}

	}
}
