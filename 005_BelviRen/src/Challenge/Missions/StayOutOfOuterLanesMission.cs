/*
 * A per-game distance mission whose rule holds only while the car is in neither the first lane nor
 * the last.
 */
namespace BelviRen.Challenge.Missions
{
	internal class StayOutOfOuterLanesMission : DistanceMission
	{
		private bool _flag;

		public StayOutOfOuterLanesMission() : base(true)
		{
		}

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
			get { return _flag; }
		}
	}
}
