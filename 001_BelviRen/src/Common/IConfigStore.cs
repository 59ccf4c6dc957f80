/*
 * Stores GameConfig objects. ContainsConfig, Load and Remove address a config by key string, while
 * Save takes the GameConfig itself.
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
