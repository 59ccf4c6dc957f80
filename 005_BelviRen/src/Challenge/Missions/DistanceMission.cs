using BelviRen.Play;

namespace BelviRen.Challenge.Missions
{

	/// <summary>
	/// Adds distance gained since the last stats update while CheckRule holds.
	/// </summary>
	internal class DistanceMission : ReachMission
    {
	    private int _lastDistance;

	    public DistanceMission(bool oneGame)
            : base(oneGame)
		{
		}

		/// <summary>
		/// Subclasses return false to pause counting without losing progress.
		/// </summary>
		protected virtual bool CheckRule => true;

		public override void StartRace()
		{
		    base.StartRace();
		    // Reset at race start so the first update counts from zero instead of the last race's
		    // distance.
		    _lastDistance = 0;
		}

		public override void RaceStats(RaceStats raceStats)
		{
			if (CheckRule)
			{
				var deltaDistance = raceStats.Distance - _lastDistance;

				// Only forward progress counts; a shrinking distance adds nothing. While CheckRule
				// is false, _lastDistance still follows the distance, so the paused stretch is
				// never added.
				if (deltaDistance > 0)
				{
				    SetValue(Current + deltaDistance);
			        _lastDistance = raceStats.Distance;
				}
            }
			else
			{
				_lastDistance = raceStats.Distance;
			}

		    base.RaceStats(raceStats);
		}
	}
}
