/*
 * Reports a finished race as a "raceEvent" client event whose model is filled from a RaceStats
 * snapshot and the player's Profile.
 */
using BelviRen.Common;
using BelviRen.Play;
using BelviRen.Social.Analytics.Models;

namespace BelviRen.Social.Analytics.Events
{
    internal class RaceEvent : RaceStartEvent
    {
        private readonly RaceStats _raceStats;
        private readonly Profile _profile;
        private readonly long? _contestId;
        private readonly int? _kingCoinsCollection;

        /// <summary>
        /// Uses the base constructor that leaves the base contest fields null, so this class keeps
        /// its own ContestId and KingCollectedCoins, copied from raceStats at construction.
        /// </summary>
        public RaceEvent(string gameId, RaceStats raceStats, Profile profile) : base("raceEvent", gameId)
        {
            _raceStats = raceStats;
            _profile = profile;
            _contestId = raceStats.ContestId;
            _kingCoinsCollection = raceStats.KingCollectedCoins;
        }

        /// <summary>
        /// Replaces the base model entirely. The stats' game start time becomes EventTs, while the
        /// inherited event timestamp becomes GameEndTs. EnemiesShowed is killed plus avoided, so 3
        /// killed and 5 avoided give 8. Balances, vehicle and coins level are read from the profile
        /// when this method runs.
        /// </summary>
        public override IClientEventModel GetModel()
        {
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
                LivesUsed = _raceStats.ContinuesBought,
                FreeContinues = _raceStats.FreeContinuesUsed,
                VideoContinues = _raceStats.ContinuesEarnedWithVideo,
                Distance = _raceStats.Distance,
                FriendsCollectedBounties = _raceStats.RivalPlayersCollected,
                CoinsMultiplier = _profile.CoinsLevel,
                SessionState = "online",
                ContestId = _contestId,
                KingCoinsCollection = _kingCoinsCollection,
                GasStationCollected = _raceStats.GasStationsCollected,
                GasStationClick = _raceStats.GasStationsClicked,
                GasStationShow = _raceStats.GasStationsSpawned
            };
        }
    }
}
