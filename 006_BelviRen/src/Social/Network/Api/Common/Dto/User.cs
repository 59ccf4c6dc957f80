/*
 * Full user record extending BasicUser, so its JSON carries name, userId, socialId and score plus
 * the fields below. Most fields are nullable and stay null when omitted, but KingOfRoad is a plain
 * bool and reads false when missing.
 */
using Newtonsoft.Json;
using BelviRen.Social.Network.Api.Common.Dto;

// ReSharper disable once CheckNamespace
namespace BelviRen.Social.Network.Api.Common.Dto
{
    public class User : BasicUser
    {
        [JsonProperty("gems")]
        public int? Gems;

        [JsonProperty("cheatUser")]
        public bool? CheatUser;

        [JsonProperty("level")]
        public int? Level;

        [JsonProperty("number")]
        public long? Number;

        [JsonProperty("experience")]
        public double? Experience;

        [JsonProperty("disabled")]
        public bool? Disabled;

        [JsonProperty("highScoreEver")]
        public double? HighScoreEver;

        [JsonProperty("lives")]
        public int? Lives;

        [JsonProperty("groups")]
        public long? Groups;

        [JsonProperty("balance")]
        public double? Balance;

        /// <summary>
        /// Nested object that stays null when the reply has no vehicleWon.
        /// </summary>
        [JsonProperty("vehicleWon")]
        public Vehicle VehicleWon;

        [JsonProperty("avatar")]
        public string Avatar;

        [JsonProperty("kingOfRoad")]
        public bool KingOfRoad;
    }
}
