/*
 * Refreshes game configs by sending the server MD5 checksums of the configs the client holds, then
 * stores whatever the server returns. LoadConfigsOperation gets the checksum list from
 * Md5CacheProvider, passes it to LoadConfigs, lets Put record hashes for the returned configs, and
 * then saves each config. Md5CacheProvider keeps the checksum list in the config store under its
 * own key. When that cache is absent or unreadable, it hashes every known config from local
 * storage instead.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Common;
using BelviRen.Common.Portable;
using BelviRen.Network.Utils;
using BelviRen.Social.Services;
using BelviRen.Common.Portable.Social.Analytics;

namespace BelviRen.Social.Operations
{
	public class LoadConfigsOperation : BaseAsyncOperation
	{
		private readonly ISocialService _socialService;
		private readonly ConfigProvider _configProvider;
		private readonly Md5CacheProvider _cacheProvider;

		public LoadConfigsOperation(ISocialService socialService, ICryptoManager cryptoManager, ConfigProvider configProvider, ISilentCrashTracker silentCrashTracker)
		{
			_socialService = socialService;
			_configProvider = configProvider;
			_cacheProvider = new Md5CacheProvider(configProvider, cryptoManager, silentCrashTracker);
		}

		protected override async Task InternalExecute(CancellationToken token)
		{
			// This same list object is later updated in place by Put, so the entries sent to the
			// server are the entries whose hashes get rewritten.
			List<Network.Api.Game.Dto.GameConfigDto> configsList = _cacheProvider.Get();

			List<Network.Api.Game.Dto.GameConfig> gameConfigs = await _socialService.LoadConfigs(configsList);
			_cacheProvider.Put(configsList, gameConfigs);

			foreach (Network.Api.Game.Dto.GameConfig config in gameConfigs)
			{
				_configProvider.SaveGameConfig(config);
			}
		}
	}

	class Md5CacheProvider
	{
		private readonly ConfigProvider _configProvider;
		private readonly ICryptoManager _cryptoManager;
		private readonly ISilentCrashTracker _silentCrashTracker;
		private const string Md5CacheFile = "Md5Cache";

		public Md5CacheProvider(ConfigProvider configProvider, ICryptoManager cryptoManager, ISilentCrashTracker silentCrashTracker)
		{
			_configProvider = configProvider;
			_cryptoManager = cryptoManager;
			_silentCrashTracker = silentCrashTracker;
		}


		/// <summary>
		/// Every list entry whose key matches a returned config gets the hash of the new content.
		/// Entries the server did not return keep their old hash, and returned keys missing from
		/// the list are not added. The loop does one comparison per returned config and list entry,
		/// for example 3 returned against 10 listed gives 30.
		/// </summary>
		public void Put(List<Network.Api.Game.Dto.GameConfigDto> configsList, List<Network.Api.Game.Dto.GameConfig> gameConfigs)
		{
			foreach (Network.Api.Game.Dto.GameConfig config in gameConfigs)
			{
				for (int i=0; i< configsList.Count; i++)
				{
					if (configsList[i].ConfigKey == config.ConfigKey)
					{
						configsList[i].Md5 = _cryptoManager.GetMd5Hash(config.Config);
					}
				}
			}
			// Persists the updated list so the next Get can take it from TryLoadCache instead of
			// rehashing every config.
			_configProvider.Save(Md5CacheFile, configsList);
		}

		public List<Network.Api.Game.Dto.GameConfigDto> Get()
		{
			// TryLoadCache gives null when no cache entry exists or parsing it failed, and in
			// either case the checksums are rebuilt from the stored configs.
			return TryLoadCache() ?? GenerateKnownCheckSum();
		}

		private List<Network.Api.Game.Dto.GameConfigDto> TryLoadCache()
		{
			List<Network.Api.Game.Dto.GameConfigDto> gameConfig = null;
			Network.Api.Game.Dto.GameConfig cacheConfig = _configProvider.GetGameConfig(Md5CacheFile);
			if (cacheConfig != null)
			{
				try
				{
					gameConfig = _configProvider.Load<List<Network.Api.Game.Dto.GameConfigDto>>(cacheConfig.Config);
				}
				catch (System.Exception e)
				{
					// A corrupt cache is reported without rethrowing, and gameConfig stays null,
					// so Get falls back to generating the checksums.
					_silentCrashTracker.TrackException(e);
				}
			}

			return gameConfig;
		}

		private List<Network.Api.Game.Dto.GameConfigDto> GenerateKnownCheckSum()
		{
			// The list holds one entry per description of KnownConfigs. Each entry takes its key
			// from the stored config's ConfigKey rather than from the description text.
			List<string> knownConfigs = EnumEx.GetDescriptions<KnownConfigs>().ToList();

			List<Network.Api.Game.Dto.GameConfigDto> configsList = new List<Network.Api.Game.Dto.GameConfigDto>();
			foreach (string configKey in knownConfigs)
			{
				Network.Api.Game.Dto.GameConfig config = _configProvider.GetGameConfig(configKey);

				string md5 = _cryptoManager.GetMd5Hash(config.Config);

				Network.Api.Game.Dto.GameConfigDto gameConfig = new Network.Api.Game.Dto.GameConfigDto { ConfigKey = config.ConfigKey, Md5 = md5 };
				configsList.Add(gameConfig);
			}

			return configsList;
		}
	}
}
