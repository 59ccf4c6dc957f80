/*
 * Adds one for every reported lane change. Because oneGame is false, the count carries across
 * races.
 */
namespace BelviRen.Challenge.Missions
{
	internal class ChangleLinesMission: CollectMission
	{
	    public ChangleLinesMission()
            : base(false)
		{
		}

	    public override void LineChanged(int line, int linesCount)
		{
		    base.LineChanged(line, linesCount);

			Collect(1);
		}
	}
}
