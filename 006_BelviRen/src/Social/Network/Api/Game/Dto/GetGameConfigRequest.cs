/*
 * Config request that lists each config key together with an md5 string sent alongside it.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using BelviRen.Social.Network.Api.Common.Dto;

namespace BelviRen.Social.Network.Api.Game.Dto
{
    public class GameConfigDto
    {
        [JsonProperty("configKey")]
        public string ConfigKey;
        [JsonProperty("md5")]
        public string Md5;
    }

    public class GetGameConfigRequest : BaseRequest
    {
        /// <summary>
        /// The field is named Config, but the wire key is configs.
        /// </summary>
        [JsonProperty("configs")]
        public List<GameConfigDto> Config;
    }
}
