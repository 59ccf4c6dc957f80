/*
 * Shows the invitation-failed screen and exposes its closing as an awaitable Task. Show builds,
 * hooks and displays a new IvitaionFailedScreen and returns the task. OnClose calls Hilde on the
 * shower, unhooks itself and completes the task with NullType.Value.
 */
using System.Threading.Tasks;
using BelviRen.Menu;
using BelviRen.Social.Services;
using BelviRen.Utils;

namespace BelviRen.Lobby
{
    public class InvitaionFailedPopup
    {
        public InvitaionFailedPopup(IScreenShower screenShower, MenuNodesFactory menuNodesFactory)
        {
            _screenShower = screenShower;
            _menuNodesFactory = menuNodesFactory;
            // Created once per popup, so the task completes on the first close and stays
            // completed, and a second Show returns that already completed task.
            _taskSource = new TaskCompletionSource<NullType>();
        }

        public Task Show()
        {
            _screen = new IvitaionFailedScreen();
            _screen.Create(_menuNodesFactory);
            _screen.Close += OnClose;

            _screenShower.Show(_screen);

            return _taskSource.Task;
        }

        private void OnClose()
        {
            _screenShower.Hilde();
            _screen.Close -= OnClose;

            // TrySetResult does not throw if the task is already complete, so a repeated close is
            // harmless.
            _taskSource.TrySetResult(NullType.Value);
        }

        private readonly IScreenShower _screenShower;
        private readonly TaskCompletionSource<NullType> _taskSource;
        private readonly MenuNodesFactory _menuNodesFactory;

        private IvitaionFailedScreen _screen;
    }
}
