/*
 * Race start client event carrying a game id plus an optional contest id and king-coins count;
 * RaceEvent also derives from it to share GameId.
 */
using BelviRen.Social.Analytics.Models;

namespace BelviRen.Social.Analytics.Events
{
    internal class RaceStartEvent : ClientEvent
    {
        private readonly long? _contestId;
        private readonly int? _kingCoinsCollection;

        /// <summary>
        /// For subclasses that give their own event type; the contest fields stay null.
        /// </summary>
        protected RaceStartEvent(string eventType, string gameId) : base(eventType)
        {
            GameId = gameId;
        }

        protected RaceStartEvent(string eventType, string gameId, long? contestId, int? kingCoinsCollection) : base(eventType)
        {
            GameId = gameId;
            _contestId = contestId;
            _kingCoinsCollection = kingCoinsCollection;
        }

        /// <summary>
        /// Public entry point; the event type is fixed to "raceStartEvent".
        /// </summary>
        public RaceStartEvent(string gameId, long? contestId, int? kingCoinsCollection) : base("raceStartEvent")
        {
            GameId = gameId;
            _contestId = contestId;
            _kingCoinsCollection = kingCoinsCollection;
        }

        public string GameId { get; set; }

        public override IClientEventModel GetModel()
        {
            return new RaceStartEventModel
            {
                EventTs = EventTs.ToString(),
                SessionState = "online",
                GameId = GameId,
                ContestId = _contestId,
                KingCoinsCollection = _kingCoinsCollection
            };
        }
    }
}
