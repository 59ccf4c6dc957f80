/*
 * Counts distance only while on the first or last lane. Moving to an inner lane calls Reset, and
 * CheckRule pauses distance counting there.
 */
namespace BelviRen.Challenge.Missions
{
	internal class DriveOnOuterLanesMission : DistanceMission
	{
	    private bool _flag;

	    public DriveOnOuterLanesMission()
            : base(true)
		{
		}

	    public override void LineChanged(int line, int linesCount)
		{
		    base.LineChanged(line, linesCount);
			// With 4 lanes, lanes 0 and 3 are outer. The flag starts false, so no distance counts
			// until the first lane change.
			_flag = line == 0 || line == linesCount - 1;
			if(!_flag)
				Reset();
		}

		protected override bool CheckRule => _flag;
	}
}
