/*
 * Loads typed game configs by name and caches each one. A stored remote copy is preferred, and
 * bundled content fills its gaps or stands in when there is none. Get<T> reads the store,
 * deserializes the copy, loads the bundled file, merges fields by reflection and then caches the
 * result. Init fills the cache for the known configs, while GetGameConfig and Save work on raw
 * JSON through the same store.
 */
using Autofac;

namespace BelviRen.Common
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Reflection;
	using Challenge;
	using Network;
	using Pulse.Content;
	using Play;
	using BelviRen.Play.Configs;
	using BelviRen.Lobby.Exchange;
	using Lobby.Shop;
	using BelviRen.Lobby.Shop;
	using BelviRen.Social.Network.Api.Game.Dto;
	using GameConfig = BelviRen.Social.Network.Api.Game.Dto.GameConfig;
	using BelviRen.Social.Services;
	using BelviRen.Network.Utils;

	public class ConfigProvider
	{
		private readonly IConfigStore _store;
		private readonly IContentManager _contentManager;
		private readonly IJsonSerializer _serializer;
		/// <summary>
		/// Search order for bundled files: the device language folder, then the English folder,
		/// then the content root.
		/// </summary>
		private readonly List<string> _configsLocations = new List<string>(); 

		/// <summary>
		/// Cache keyed by config name; the first object stored under a name is kept.
		/// </summary>
		private readonly Dictionary<String, object> _cache = new Dictionary<string, object>();

		public ConfigProvider(IJsonSerializer serializer, IConfigStore store, IContentManager contentManager, IDeviceInfoProvider deviceInfoProvider)
		{
			_serializer = serializer;
			_store = store;
			_contentManager = contentManager;
			_configsLocations.Add(Path.Combine(deviceInfoProvider.Language, "configs"));
			_configsLocations.Add(Path.Combine(Language.English.GetDescription(), "configs"));
			_configsLocations.Add(string.Empty);
		}

		public void Init()
		{
			// Each call caches its config, so later Get calls with the same name return it without
			// reading files.
			Get<MessageConfig>(KnownConfigs.Message.GetDescription());
			Get<CurrenciesConfig>(KnownConfigs.Currencies.GetDescription());
			Get<BelviRen.Play.GameConfig>(KnownConfigs.Config.GetDescription());
			Get<ContestsConfig>(KnownConfigs.Contests.GetDescription());
			Get<BoostersConfig>(KnownConfigs.Boosters.GetDescription());
			Get<SpawnConfig>(KnownConfigs.Spawn.GetDescription());
			Get<PlayerConfig>(KnownConfigs.Player.GetDescription());
			Get<EnemiesConfig>(KnownConfigs.Enemies.GetDescription());
			Get<DailyPrizeConfig>(KnownConfigs.DailyPrize.GetDescription());
			Get<MissionsConfig>(KnownConfigs.Missions.GetDescription());
			Get<ChallengesConfig>(KnownConfigs.Challenges.GetDescription());
			Get<SpinToWinConfig>(KnownConfigs.Spin2Win.GetDescription());
			Get<CarPowersConfig>(KnownConfigs.CarPowers.GetDescription());
			Get<LevelsConfig>(KnownConfigs.Levels.GetDescription());
			Get<ShopConfig>(KnownConfigs.Shop.GetDescription());
		}

		private object Get(string name)
		{
			object config = null;
			_cache.TryGetValue(name, out config);
			return config;
		}

		private void Put(string name, object config)
		{
			if (!_cache.ContainsKey(name))
			{
				// Duplicate names are ignored, so the first value cached for a name stays.
				_cache.Add(name, config);
			}
		}

		public T Get<T>(string name)
			where T: class
		{
			var config = Get(name);
			T loaded = null;
			T remote = null;
			if (config != null)
			{
				// A cache hit skips both reads; the cast expects the same T that was used when the
				// entry was cached.
				return (T) config;
			}
		
			var remoteConfig = _store.Load(name);
			if (remoteConfig != null)
			{
				try
				{
					// A remote copy that fails to deserialize is ignored, and the bundled one is
					// used instead.
					remote = Load<T>(remoteConfig.Config);
				}
				catch (Exception)
				{
					// ignore
				}
			}

			if (loaded == null)
			{
				// loaded is still null here, so the bundled file is always read.
				using (var stream = GetConfigStream(name))
				{
					var reader = new StreamReader(stream);
					var data = reader.ReadToEnd();
					loaded = Load<T>(data);
				}
			}

			if (remote != null)
			{
				// Remote values win, and the bundled config only fills their gaps.
				Merge(remote, loaded);
			}

			var finalConfig = remote ?? loaded;
			Put(name, finalConfig);
			return finalConfig;
		}

		public GameConfig GetGameConfig(string name)
		{
			// Returns raw JSON from the store, otherwise from bundled content, otherwise null;
			// nothing here is cached.
			var remoteConfig = _store.Load(name);
			if (remoteConfig == null)
			{
				using (var stream = GetConfigStream(name))
				{
					if (stream != null)
					{
						var reader = new StreamReader(stream);
						var data = reader.ReadToEnd();
						remoteConfig = new GameConfig {Config = data, ConfigKey = name};
					}
				}
			}

			return remoteConfig;
		}

		public void SaveGameConfig(GameConfig gameConfig)
		{
			_store.Save(gameConfig);
		}

		private Stream GetConfigStream(string name)
		{
			foreach (var location in _configsLocations)
			{
				// An empty location leaves the name unchanged, so the content root is tried last.
				var stream = _contentManager.OpenStream(Path.Combine(location, name));
				if (stream != null)
				{
					return stream;
				}
			}

			return null;
		}

		/// <summary>
		/// Copies a source field into the target when the target's value is null, or is a value
		/// type at its default while the source's is not. Example: remote Speed 0 and bundled Speed
		/// 5 gives 5, so a remote zero or false never overrides a nonzero bundled value.
		/// </summary>
		private void Merge<T>(T target, T source)
		{
			var type = typeof(T);
			var fields = type.GetRuntimeFields();
			foreach (var field in fields)
			{
				if (field != null)
				{
					var targetValue = field.GetValue(target);
					var sourceValue = field.GetValue(source);
					if (targetValue == null)
					{
						field.SetValue(target, sourceValue);
					}
					else if (IsValueType(targetValue) && HasDefaultValue(targetValue) && !HasDefaultValue(sourceValue))
					{
						field.SetValue(target, sourceValue);
					}
				}
			}
		}

		private static bool IsValueType(object field)
		{
			return field.GetType().GetTypeInfo().IsValueType;
		}

		private static bool HasDefaultValue(object field)
		{
			// Compares against a new instance of the runtime type, such as 0 for int or false for
			// bool.
			return field == null || field.Equals(Activator.CreateInstance(field.GetType()));
		}

		public T Load<T>(string data)
		{
			var config = _serializer.Deserialize<T>(data);
			return config;
		}

		public void Save(string configName, object data)
		{
			// Creates or overwrites the stored copy without touching the cache, so Get keeps
			// returning the object it already cached.
			var remoteConfig = new GameConfig {ConfigKey = configName, Config = _serializer.Serialize(data)};
			_store.Save(remoteConfig);
		}
	}
}
