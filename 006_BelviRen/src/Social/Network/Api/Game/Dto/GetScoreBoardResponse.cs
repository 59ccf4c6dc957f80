/*
 * Scoreboard reply. Current friends come as full User records, the previous board's friends as
 * lighter BasicUser records, and three long time values follow.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using BelviRen.Social.Network.Api.Common.Dto;

namespace BelviRen.Social.Network.Api.Game.Dto
{
    public class PreviousScoreboard
    {
        [JsonProperty("friends")]
        public List<BasicUser> Friends;
    }

    public class GetScoreBoardResponse
    {
        [JsonProperty("session")]
        public string Session;

        [JsonProperty("friends")]
        public List<User> Friends;

        [JsonProperty("previousScoreboard")]
        public PreviousScoreboard PreviousScoreboard;

        /// <summary>
        /// These are non-nullable longs, so an omitted time reads as 0 rather than null.
        /// </summary>
        [JsonProperty("lastResetTime")]
        public long LastResetTime;

        [JsonProperty("nextResetTime")]
        public long NextResetTime;

        [JsonProperty("currentTime")]
        public long CurrentTime;
    }
}
