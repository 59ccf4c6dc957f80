/*
 * Completes in one step: once the reported scoreboard position is below Target, the whole Target
 * is collected at once.
 */
namespace BelviRen.Challenge.Missions.Social
{
	internal class GetPlaceOnScoreboard : CollectMission
	{
		public GetPlaceOnScoreboard()
			: base(false)
		{
		}

		public override void PlayerScoreboardPosition(int playerPosition)
		{
			base.PlayerScoreboardPosition(playerPosition);

			if (playerPosition < Target)
			{
				base.Collect(Target);
			}
		}

		public override string Description
		{
			get
			{
				// Ordinal suffix for Targets 1 to 3, so Target 3 gives "rd"; any other Target gets
				// no suffix.
				var single = string.Empty;
				if (Target == 1)
				{
					single = "st";
				}
				else if (Target == 2)
				{
					single = "nd";
				}
				else if (Target == 3)
				{
					single = "rd";
				}

				return string.Format(base.Format, Target, single);
			}
		}
	}
}
