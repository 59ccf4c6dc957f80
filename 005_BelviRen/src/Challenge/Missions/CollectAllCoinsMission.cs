/*
 * Tracks distance through its base and calls Reset whenever a coin powerup is skipped. Other
 * skipped powerup types leave progress alone.
 */
using BelviRen.Play.Powerups;

namespace BelviRen.Challenge.Missions
{
	internal class CollectAllCoinsMission : DistanceMission
	{

	    public CollectAllCoinsMission()
            : base(false)
		{
		}

		public override void PowerupSkipped(Powerup.Type powerupType)
		{
		    base.PowerupSkipped(powerupType);

			if (powerupType == Powerup.Type.Coin)
				Reset();
		}
	}
}
