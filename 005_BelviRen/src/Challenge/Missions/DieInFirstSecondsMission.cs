/*
 * Completes when the player is killed while the race's PlayTime is below Target, by setting the
 * value straight to Target. It needs the stats delivered before KilledBy.
 */
using BelviRen.Play;

namespace BelviRen.Challenge.Missions
{
	internal class DieInFirstSecondsMission : ReachMission 
    {
	    private RaceStats _raceStats;

	    public DieInFirstSecondsMission()
            : base(true)
		{
		}

		public override void RaceStats(RaceStats raceStats)
		{
			_raceStats = raceStats;
		}

		public override void KilledBy(Who who)
		{
		    base.KilledBy(who);
			// For example, with Target 10, a death at PlayTime 6 completes the mission, while a
			// death at 12 leaves it unchanged.
			if (_raceStats.PlayTime < Target)
				SetValue(Target);
		}
	}
}
