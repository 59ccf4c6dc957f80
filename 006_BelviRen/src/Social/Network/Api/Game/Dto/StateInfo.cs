/*
 * Game state as returned by GetState and UpdateState. Data and reward arrive as raw strings, not
 * parsed objects.
 */
using Newtonsoft.Json;
using BelviRen.Social.Network.Api.Common.Dto;
// ReSharper disable once CheckNamespace

namespace BelviRen.Social.Network.Api.Game.Dto
{
    public class StateInfo
    {
        [JsonProperty("deviceUid")]
        public string DeviceUid;

        [JsonProperty("data")]
        public string Data;

        [JsonProperty("user")]
        public User User;

        [JsonProperty("reward")]
        public string Reward;
    }
}
