/*
 * Marks the start of a race, tagging the base event with a settable game id that RaceEvent also
 * reports.
 */
namespace BelviRen.Social.Analytics.Events
{
	using BelviRen.Social.Analytics.Models;

	class RaceStartEvent : BaseClientEvent
	{
		public string GameId { get; set; }
		
		public RaceStartEvent(string eventType, string gameId) : base(eventType)
		{
			GameId = gameId;
		}

		public override IClientEventModel GetModel()
		{
			return new RaceStartEventModel
				   {
					   EventTs = EventTs.ToString(),
					   SessionState = "online",
					   GameId = GameId
				   };
		}
	}
}
