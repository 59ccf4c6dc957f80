/*
 * Implements IConfigStore over the "Configs" settings directory, with one file per config key
 * holding that config's JSON. Every read and write goes through a ConfigEditor, which locks the
 * file and writes it back when disposed.
 */
using Autofac;

namespace BelviRen.Common
{
	using System.Collections.Generic;
	using BelviRen.Social.Network.Api.Game.Dto;

	public class ConfigStore : IConfigStore
	{
		private readonly ConfigFilesStore _configFilesStore;
		private const string ConfigStoreName = "Configs";

		public ConfigStore(ConfigManager configManager)
		{
			_configFilesStore = configManager.GetConfigFileStore(ConfigStoreName);
		}

		public bool ContainsConfig(string configKey)
		{
			return _configFilesStore.FileConfigExists(configKey);
		}

		public void Save(GameConfig config)
		{
			var configFile = _configFilesStore.GetOrAddConfigFile(config.ConfigKey);
			using (var configEditor = configFile.GetEditor())
			{
				// Written to disk when the editor is disposed at the end of this block.
				configEditor.Data = config.Config;
			}
		}

		public GameConfig Load(string configKey)
		{
			if (!ContainsConfig(configKey))
			{
				// A missing key gives null, which ConfigProvider treats as no remote copy.
				return null;
			}

			var configFile = _configFilesStore.GetFileConfig(configKey);

			using (var configEditor = configFile.GetEditor())
			{
				// Disposing the editor here also writes the text back unchanged.
				return new GameConfig {ConfigKey = configKey, Config = configEditor.Data};
			}
		}

		public void Remove(string configKey)
		{
			if (ContainsConfig(configKey))
			{
				_configFilesStore.RemoveConfigFile(configKey);
			}
		}

		public IEnumerable<GameConfig> ListConfigs()
		{
			foreach (var configFile in _configFilesStore.GetConfigFiles())
			{
				// Each editor, and with it the file lock, stays open until the caller moves to the
				// next item.
				using (var editor = configFile.GetEditor())
				{
					yield return new GameConfig {ConfigKey = configFile.Name, Config = editor.Data};
				}
			}
		}
	}
}
