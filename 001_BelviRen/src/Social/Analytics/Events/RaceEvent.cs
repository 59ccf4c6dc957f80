/*
 * Reports a finished race. It reuses RaceStartEvent for the event type and game id, and fills a
 * RaceEventModel from the race stats and the profile passed in at construction.
 */
namespace BelviRen.Social.Analytics.Events
{
	using BelviRen.Play;
	using BelviRen.Social.Analytics.Models;
	using BelviRen.Common;

	class RaceEvent : RaceStartEvent
	{
		private readonly RaceStats _raceStats;
		private readonly Profile _profile;

		public RaceEvent(string eventType, string gameId, RaceStats raceStats,Profile profile) : base(eventType, gameId)
		{
			_raceStats = raceStats;
			_profile = profile;
		}

		public override IClientEventModel GetModel()
		{
			// EventTs here is the race start time from the stats, while GameEndTs is this object's
			// creation time; both stay numbers, not strings. EnemiesShowed adds killed and avoided
			// enemies, so 3 and 5 give 8.
			return new RaceEventModel
				   {
					   GameId = GameId,
					   BonusAmount = _raceStats.Bonus,
					   BoostersCollected = _raceStats.BoostersCollected,
					   BoostersMissed = _raceStats.BoostersSkipped,
					   ChallengesCompletion = _raceStats.ChallengesCompletion,
					   CoinsCollected = _raceStats.CollectedCoins,
					   CoinsMissed = _raceStats.CoinsSkipped,
					   EnemiesKilled = _raceStats.EnemiesKilled,
					   EnemiesShowed = _raceStats.EnemiesKilled + _raceStats.EnemiesAvoided,
					   EventTs = _raceStats.GameStartTs,
					   GameEndTs = EventTs,
					   KillScore = _raceStats.KillScore,
					   KilledBy = _raceStats.KilledBy.ToString(),
					   LevelStart = _raceStats.LevelStart,
					   MaxSpeed = _raceStats.MaxSpeed,
					   ObstaclesShowed = _raceStats.ObstaclesShowed,
					   CoinsBalance = _profile.Coins,
					   GemsBalance = _profile.Gems,
					   LivesBalance = _profile.Lives,
					   VehicleType = _profile.SelectedVehicle,
					   LivesUsed = _raceStats.LivesUsed,
					   Distance = _raceStats.Distance,
					   FriendsCollectedBounties = _raceStats.RivalPlayersCollected,
					   CoinsMultiplier = _profile.CoinsLevel,
					   SessionState	= "online"
				   };
		}
	}
}
