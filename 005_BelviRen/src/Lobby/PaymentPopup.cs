/*
 * Shows a payment screen built for a given scene name and returns a task that completes when the
 * screen closes. Closing hides the shown screen, detaches the handler and sets the result with
 * TrySetResult, so a repeated Close cannot throw. There is one completion source per instance, so
 * repeated Show calls share one task.
 */
using System.Threading.Tasks;
using BelviRen.Menu;
using BelviRen.Social.Services;
using BelviRen.Utils;

namespace BelviRen.Lobby
{
    class PaymentPopup
    {
        private readonly IScreenShower _screenShower;
        private readonly MenuNodesFactory _menuNodesFactory;
        private readonly TaskCompletionSource<NullType> _taskSource;
        private PaymentScreen _screen;

        internal PaymentPopup(IScreenShower screenShower, MenuNodesFactory menuNodesFactory)
        {
            _screenShower = screenShower;
            _menuNodesFactory = menuNodesFactory;
            _taskSource = new TaskCompletionSource<NullType>();
        }

        public Task Show(string name)
        {
            _screen = new PaymentScreen(name);
            _screen.Create(_menuNodesFactory);

            _screen.Close += OnClose;
            _screenShower.Show(_screen);
            return _taskSource.Task;
        }

        private void OnClose()
        {
            _screenShower.Hide();
            _screen.Close -= OnClose;
            _taskSource.TrySetResult(NullType.Value);
        }
    }
}
