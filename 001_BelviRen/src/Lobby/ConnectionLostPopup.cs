/*
 * Shows the connection-lost screen through the screen shower and returns a task. The task
 * completes when the screen raises Close, after the screen is hidden and the handler is unhooked.
 * TaskCompletionSource needs a type argument, so NullType.Value is the result, while callers see a
 * plain Task.
 */
using System.Threading.Tasks;
using BelviRen.Menu;
using BelviRen.Social.Services;
using BelviRen.Utils;

namespace BelviRen.Lobby
{
    public class ConnectionLostPopup
    {
        readonly IScreenShower _screenShower;
        readonly MenuNodesFactory _menuNodesFactory;
        readonly TaskCompletionSource<NullType> _taskSource;
        ConnectionLostScreen _screen;

        public ConnectionLostPopup(IScreenShower screenShower, MenuNodesFactory menuNodesFactory)
        {
            _screenShower = screenShower;
            _menuNodesFactory = menuNodesFactory;
            _taskSource = new TaskCompletionSource<NullType>();
        }

        public Task Show()
        {
            _screen = new ConnectionLostScreen();
            _screen.Create(_menuNodesFactory);
            _screen.Close += OnClose;
            _screenShower.Show(_screen);
            return _taskSource.Task;
        }

        void OnClose()
        {
            _screenShower.Hilde();
            _screen.Close -= OnClose;
            // TrySetResult does nothing if a later Close arrives after the task is done.
            _taskSource.TrySetResult(NullType.Value);
        }
    }
}
