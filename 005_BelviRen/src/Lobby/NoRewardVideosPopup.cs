/*
 * Wraps the no-videos screen in a task. Show builds the screen, shows it and returns a task that
 * completes when the screen raises Close, which also hides the screen and detaches the handler.
 */
using System.Threading.Tasks;
using BelviRen.Menu;
using BelviRen.Social.Services;
using BelviRen.Utils;

namespace BelviRen.Lobby
{
    public class NoRewardVideosPopup
    {
        private readonly IScreenShower _screenShower;
        private readonly MenuNodesFactory _menuNodesFactory;
        private readonly TaskCompletionSource<NullType> _taskSource;
        private NoRewardVideosScreen _screen;

        public NoRewardVideosPopup(IScreenShower screenShower, MenuNodesFactory menuNodesFactory)
        {
            _screenShower = screenShower;
            _menuNodesFactory = menuNodesFactory;
            // One completion source is made per instance, so a second Show on the same instance
            // returns the same task, which may already be complete.
            _taskSource = new TaskCompletionSource<NullType>();
        }

        public Task Show()
        {
            _screen = new NoRewardVideosScreen();
            _screen.Create(_menuNodesFactory);

            _screen.Close += OnClose;
            _screenShower.Show(_screen);

            return _taskSource.Task;
        }

        private void OnClose()
        {
            _screenShower.Hide();
            _screen.Close -= OnClose;
            // TrySetResult rather than SetResult means a repeated Close does not throw.
            _taskSource.TrySetResult(NullType.Value);
        }
    }
}
