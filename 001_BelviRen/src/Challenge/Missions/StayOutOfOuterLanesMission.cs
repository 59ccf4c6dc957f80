/*
 * Credits distance only while on an inner lane. Moving to lane 0 or the last lane resets
 * unfinished progress and pauses crediting until the next lane change.
 */
namespace BelviRen.Challenge.Missions
{
	class StayOutOfOuterLanesMission : DistanceMission
	{
		private bool _flag = false;
		public StayOutOfOuterLanesMission() : base(true) { }

		public override void LineChanged(int line, int linesCount)
		{
			base.LineChanged(line, linesCount);
			_flag = line != 0 && line != linesCount - 1;
			if (!_flag)
			{
				Reset();
			}
		}

		protected override bool CheckRule
		{
			get
			{
				return _flag;
			}
		}
	}
}
