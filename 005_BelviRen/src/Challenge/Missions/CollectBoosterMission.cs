/*
 * Counts collected boosters of the single type given at construction. Other types are ignored, and
 * the base hook is not called.
 */
using BelviRen.Play.Boosters;

namespace BelviRen.Challenge.Missions
{
	internal class CollectBoosterMission: CollectMission
	{
	    private readonly Booster.Type _boosterType;

		public CollectBoosterMission(Booster.Type type, bool oneGame) : base(oneGame)
		{
			_boosterType = type;
		}

		public override void BoosterCollected(Booster.Type type)
		{
			if (_boosterType == type)
				Collect(1);
		}

	}
}
