/*
 * Loads configs from the social service, asking for the description of each KnownConfigs enum
 * value in one call, then saves every returned config to the config store in the order received.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Common;
using BelviRen.Social.Network.Api.Game.Dto;
using BelviRen.Social.Services;
using BelviRen.Utils;

namespace BelviRen.Social.Operations
{
	public class LoadConfigsOperation : BaseAsyncOperation
	{
		private readonly ISocialService _socialService;
		private readonly IConfigStore _configStore;

		public LoadConfigsOperation(ISocialService socialService, IConfigStore configStore)
		{
			_socialService = socialService;
			_configStore = configStore;
		}

		protected async override Task InternalExecute(CancellationToken token)
		{
			var descr = EnumEx.GetDescriptions<KnownConfigs>().ToList();

			var configs = await _socialService.LoadConfigs(descr);

			foreach (var config in configs)
			{
				_configStore.Save(config);
			}
		}
	}
}
