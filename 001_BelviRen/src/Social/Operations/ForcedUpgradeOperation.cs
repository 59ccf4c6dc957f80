/*
 * Shows the forced upgrade popup and, on each click, starts a rate-us operation through the
 * executor. The operation completes when the popup's Show task does.
 */
using BelviRen.Lobby;
using BelviRen.Menu;
using BelviRen.Social.Services;
using System.Threading;
using System.Threading.Tasks;

namespace BelviRen.Social.Operations
{
    public class ForcedUpgradeOperation : BaseAsyncOperation
    {
		private ForceUpgradePopup _popup;
		private readonly MenuNodesFactory _menuFactory;
        private readonly IScreenShower _screenShower;
        private readonly IOperationExecutor _operationExecutor;

        public ForcedUpgradeOperation(MenuNodesFactory menuFactory, IScreenShower screenShower, IOperationExecutor operationExecutor)
        {
            _menuFactory = menuFactory;
            _screenShower = screenShower;
            _operationExecutor = operationExecutor;
        }

		protected async override Task InternalExecute(CancellationToken token)
		{
			// A new popup is created on every run and replaces the previous one in the field.
			_popup = new ForceUpgradePopup(_screenShower, _menuFactory);
            // The handler is async void, so exceptions from the started operation are not observed
            // by this method.
            _popup.OnClicked += async () => await _operationExecutor.StartOperation<RateUsOperation>().ConfigureAwait(false);
			await _popup.Show();
		}
    }
}
