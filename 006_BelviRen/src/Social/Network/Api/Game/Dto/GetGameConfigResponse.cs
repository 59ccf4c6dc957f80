/*
 * Reply to GetGameConfig: a list of entries, each a config key with its config text, plus a
 * session string.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BelviRen.Social.Network.Api.Game.Dto
{
    public class GetGameConfigResponse
    {
        [JsonProperty("configs")]
        public List<GameConfig> Configs;
        [JsonProperty("session")]
        public string Session;
    }

    public class GameConfig
    {
        [JsonProperty("config")]
        public string Config;
        [JsonProperty("configKey")]
        public string ConfigKey;
    }
}
