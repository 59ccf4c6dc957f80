/*
 * Shows the forced-upgrade popup and starts an OpenStoreOperation through the operation executor
 * each time the popup is clicked. The operation completes when Show's task completes. Click
 * handling runs separately from InternalExecute.
 */
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Lobby;
using BelviRen.Menu;

namespace BelviRen.Social.Operations {
    public class ForcedUpgradeOperation : BaseAsyncOperation {
        private ForceUpgradePopup _popup;
        private readonly MenuNodesFactory _menuFactory;
        private readonly IForcedUpgradeShower _screenShower;
        private readonly IOperationExecutor _operationExecutor;

        public ForcedUpgradeOperation(MenuNodesFactory menuFactory, IForcedUpgradeShower screenShower, IOperationExecutor operationExecutor) {
            _menuFactory = menuFactory;
            _screenShower = screenShower;
            _operationExecutor = operationExecutor;
        }

        protected override async Task InternalExecute(CancellationToken token) {
            _popup = new ForceUpgradePopup(_screenShower, _menuFactory);
            // The handler is subscribed before Show is awaited, so clicks made while the popup is
            // displayed reach it.
            _popup.OnClicked += OnPopupClicked;
            await _popup.Show();
        }

        /// <summary>
        /// Being async void, this handler is awaited by nobody, so the store operation it starts is
        /// not tied to this operation's completion.
        /// </summary>
        private async void OnPopupClicked() {
            await _operationExecutor.StartOperation<OpenStoreOperation>().ConfigureAwait(false);
        }
    }
}
