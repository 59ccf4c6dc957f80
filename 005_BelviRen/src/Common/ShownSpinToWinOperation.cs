/*
 * Runs the spin-to-win flow as an async operation. The config is read once, at construction. Each
 * execution resolves a controller from the bootstrapper, builds it with the two screen showers and
 * that config, and awaits its Show.
 */
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Menu;
using BelviRen.Network.Utils;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;

namespace BelviRen.Common
{
	public class ShownSpinToWinOperation : BaseAsyncOperation
	{
		private readonly IScreenShower _panelShower;
		private readonly IScreenShower _popupShower;
		private readonly SpinToWinConfig _config;
		private readonly Bootstrapper _bootstrapper;

		public ShownSpinToWinOperation(IScreenShower panelShower, IScreenShower popupShower, ConfigProvider configProvider, Bootstrapper bootstrapper)
		{
			_panelShower = panelShower;
			_popupShower = popupShower;
			_bootstrapper = bootstrapper;
			_config = configProvider.Get<SpinToWinConfig>(KnownConfigs.Spin2Win.GetDescription());
		}

		protected override async Task InternalExecute(CancellationToken token)
		{
			// The controller is resolved inside each execution rather than in the constructor, so
			// every run uses whatever the bootstrapper hands out at that moment.
			await _bootstrapper.Resolve<SpinToWinControllerBase>().Create(_panelShower, _popupShower, _config).Show();
		}
	}
}
