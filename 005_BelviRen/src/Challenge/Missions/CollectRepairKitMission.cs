/*
 * Adds one for each collected repair kit; other powerup types do not count.
 */
using BelviRen.Play.Powerups;

namespace BelviRen.Challenge.Missions
{
	internal class CollectRepairKitMission: CollectMission
	{
	    public CollectRepairKitMission(bool oneGame) : base(oneGame)
		{
		}

		public override void PowerupCollected(Powerup.Type type)
		{
		    base.PowerupCollected(type);
			if(type == Powerup.Type.RepairKit)
				Collect(1);
		}
	}
}
