/*
 * Payload for UpdateState. It mirrors the data, user, deviceUid and reward fields of StateInfo and
 * adds the ids of outrun users. RewardData is a separate shape made of three string-keyed maps.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using BelviRen.Social.Network.Api.Common.Dto;
// ReSharper disable once CheckNamespace

namespace BelviRen.Social.Network.Api.Game.Dto
{
    public class StateRequest : BaseRequest
    {
        [JsonProperty("data")]
        public string Data;

        [JsonProperty("user")]
        public User User;

        /// <summary>
        /// Numeric ids, unlike the string userId in BasicUser.
        /// </summary>
        [JsonProperty("outrunUsersIds")]
        public List<long> OutrunUsersIds;

        [JsonProperty("deviceUid")]
        public string DeviceUid;

        [JsonProperty("reward")]
        public string Reward;
    }

    public class RewardData
    {
        [JsonProperty("prizes")]
        public Dictionary<string,int> Prizes;

        [JsonProperty("overtaken")] 
        public Dictionary<string, bool> Overtaken;

        [JsonProperty("bragged")]
        public Dictionary<string, int> Bragged;
    }
}
