/*
 * Progress is lives spent: Target follows the most lives seen and Current is Target minus the
 * current lives, so Target 5 with 3 lives gives 2.
 */
namespace BelviRen.Challenge.Missions.Social
{
	using Pulse;

	internal class UseAllLives : ReachMission
	{
		public UseAllLives(int currentLives)
			: base(false)
		{
			_params.Target = currentLives;
		}

		public override void SetParam(int param)
		{
		}

		public override void LivesChanged(int lives)
		{
			base.LivesChanged(lives);

			if (!IsDone)
			{
				if (Target < lives)
				{
					_params.Target = lives;
				}

				_params.Current = Target - lives;
			}
			else
			{
				// Once done, progress is fixed at 1 of 1.
				_params.Target = 1;
				_params.Current = 1;
			}
		}
	}
}
