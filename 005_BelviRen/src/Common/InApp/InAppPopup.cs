/*
 * Shows an in-app offer screen and exposes its outcome as a task. Show builds an InAppScreen that
 * shares this popup's TaskCompletionSource, subscribes to its Close event, displays it and hides
 * the loading screen. The screen later resolves the task with the success action or None. On
 * close, the popup brings the loading screen back and hides the screen.
 */
using System.Threading.Tasks;
using Pulse.Scene;
using BelviRen.Menu;
using BelviRen.Social.Services;
using IScreenShower = BelviRen.Social.Services.IScreenShower;

namespace BelviRen.Common.InApp
{
    public class InAppPopup : IInAppPopup
    {
        private readonly IScreenShower _screenShower;
        private readonly ILoadingScreen _loadingScreen;
        private readonly MenuNodesFactory _menuNodesFactory;
        private readonly Node _inAppNode;
        private readonly InAppAction _successAction;

        /// <summary>
        /// Created once per popup and handed to the screen, which is the only code here that
        /// completes it.
        /// </summary>
        private readonly TaskCompletionSource<InAppAction> _taskSource;

        private InAppScreen _screen;

        public InAppPopup(IScreenShower screenShower, ILoadingScreen loadingScreen, MenuNodesFactory menuNodesFactory, Node inAppNode, InAppAction successAction)
        {
            _screenShower = screenShower;
            _loadingScreen = loadingScreen;
            _menuNodesFactory = menuNodesFactory;
            _inAppNode = inAppNode;
            _successAction = successAction;

            _taskSource = new TaskCompletionSource<InAppAction>();
        }

        public IInAppPopup Show()
        {
            _screen = new InAppScreen(_inAppNode, _taskSource, _successAction);
            _screen.Create(_menuNodesFactory);
            _screen.Close += OnClose;

            _screenShower.Show(_screen);

            _loadingScreen.HideLoadingScreen();
            // Returns this so callers can chain, as in Show().GetAction().
            return this;
        }

        public Task<InAppAction> GetAction()
        {
            return _taskSource.Task;
        }

        private void OnClose()
        {
            _loadingScreen.ShowLoadingScreen();
            _screenShower.Hide();
            _screen.Close -= OnClose;
        }
    }
}
