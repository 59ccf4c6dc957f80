/*
 * Payload of RaceStartEvent: the base fields plus the race's game id.
 */
namespace BelviRen.Social.Analytics.Models
{
	class RaceStartEventModel : BaseClientEventModel
	{
		public string GameId;
	}
}
