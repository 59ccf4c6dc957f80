/*
 * Counts how many of four booster types are active at once and marks the mission done when all
 * four overlap. Only the done flag is saved; the live count is rebuilt from booster start and end
 * events.
 */
namespace BelviRen.Challenge.Missions
{
	using Play.Boosters;

	internal class HaveAllPowerUpsMission : Mission
	{
		private int _current;
		private bool _done;
		/// <summary>
		/// One flag per booster type, indexed by the enum's integer value, so valid type values are
		/// 0 to 3.
		/// </summary>
		private readonly bool[] _flags = new bool[4];

		public override int Target
		{
			get { return 4; }
		}

		public override int Current
		{
			// Once done, reports the full 4 whatever the live flags say.
			get { return _done ? 4 : _current; }
		}

		public override string Save()
		{
			return _done.ToString();
		}

		public override void Load(string config)
		{
			_done = bool.Parse(config);
		}

		public override void SetParam(int param)
		{
		}

		public override void BoosterStarted(Booster.Type type)
		{
			_flags[(int) type] = true;
			Recalculate();
		}

		public override void BoosterEnded(Booster.Type type)
		{
			_flags[(int) type] = false;
			Recalculate();
		}

		private void Recalculate()
		{
			var count = 0;
			for (var i = 0; i < 4; ++i)
			{
				if (_flags[i])
				{
					count += 1;
				}
			}

			// Example: with types 0, 1 and 2 active the count is 3; starting type 3 makes it 4 and
			// sets _done, which later booster endings do not clear.
			if (count == 4)
			{
				_done = true;
			}

			_current = count;
		}

		public override void EndRace()
		{
			base.EndRace();
			_current = 0;
		}
	}
}
