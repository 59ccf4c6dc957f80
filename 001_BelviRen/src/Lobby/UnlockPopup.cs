/*
 * Shows the unlock screen for a feature and level, and lets callers await the outcome. Pressing OK
 * completes the task with true. Closing the screen another way completes it with false. Either
 * path hides the screen and detaches both handlers.
 */
using System.Threading.Tasks;
using Pulse;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Menu;
using BelviRen.Social.Services;
using BelviRen.Utils;

namespace BelviRen.Lobby
{
    public class UnlockPopup
    {
        readonly IScreenShower _screenShower;
        readonly MenuNodesFactory _menuNodesFactory;
        readonly TaskCompletionSource<bool> _taskSource;

        UnlockScreen _screen;

        public UnlockPopup(IScreenShower screenShower, MenuNodesFactory menuNodesFactory)
        {
            _screenShower = screenShower;
            _menuNodesFactory = menuNodesFactory;
            _taskSource = new TaskCompletionSource<bool>();
        }

        /// <summary>
        /// The task is typed as plain Task, but it still carries the true or false result set by
        /// the handlers.
        /// </summary>
        public Task Show(LevelsConfig.Feature feature, int level)
        {
            _screen = new UnlockScreen(feature, level);
            _screen.Create(_menuNodesFactory);
            _screen.OkClicked += OnOkClicked;
            _screen.Close += OnClose;
            _screenShower.Show(_screen);
            return _taskSource.Task;
        }

        void OnOkClicked()
        {
            Close();
            _taskSource.TrySetResult(true);
        }

        void OnClose()
        {
            Close();
            _taskSource.TrySetResult(false);
        }

        void Close()
        {
            _screenShower.Hilde();
            // Both handlers are removed, so a Close event raised after OK cannot reach OnClose;
            // TrySetResult would keep the first result anyway.
            _screen.Close -= OnClose;
            _screen.OkClicked -= OnOkClicked;
        }
    }
}
