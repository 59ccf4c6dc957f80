/*
 * Store of GameConfig objects. Save takes only the config, while lookup, load and removal go by a
 * string key.
 */
using System.Collections.Generic;
using BelviRen.Social.Network.Api.Game.Dto;

namespace BelviRen.Common
{
    public interface IConfigStore
    {
        bool ContainsConfig(string configKey);
        void Save(GameConfig config);
        GameConfig Load(string configKey);
        void Remove(string configKey);

        IEnumerable<GameConfig> ListConfigs();
    }
}
