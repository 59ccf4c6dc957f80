/*
 * Works like ReachDistance, but any damage taken zeroes progress unless the mission is already
 * done.
 */
namespace BelviRen.Challenge.Missions
{
	internal class ReachDistanceWithoutDamage : ReachDistance
	{
		public override void DamageTaken(int hits)
		{
			base.DamageTaken(hits);
			Reset();
		}
	}
}
