/*
 * Shows the unlock screen for a feature and level and returns a task that settles once the screen
 * goes away: true if OK was pressed, false if it closed any other way. The result is set through
 * TrySetResult, so only the first outcome counts.
 */
using System.Threading.Tasks;

using BelviRen.Common;
using BelviRen.Social.Services;
using BelviRen.Menu;

namespace BelviRen.Lobby
{
    public class UnlockPopup
    {
        private readonly IScreenShower _screenShower;
        private readonly MenuNodesFactory _menuNodesFactory;
        private readonly TaskCompletionSource<bool> _taskSource;

        private UnlockScreen _screen;

        public UnlockPopup(IScreenShower screenShower, MenuNodesFactory menuNodesFactory)
        {
            _screenShower = screenShower;
            _menuNodesFactory = menuNodesFactory;
            _taskSource = new TaskCompletionSource<bool>();
        }

        public Task Show(LevelsConfig.Feature feature, int level)
        {
            _screen = new UnlockScreen(feature, level);
            _screen.Create(_menuNodesFactory);
            _screen.OkClicked += OnOkClicked;
            _screen.Close += OnClose;
            _screenShower.Show(_screen);
            return _taskSource.Task;
        }

        /// <summary>
        /// The screen raises OkClicked before its own close. Close() here has already dropped the
        /// OnClose handler by then, so the false result is never reached.
        /// </summary>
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

        /// <summary>
        /// Hides the screen and detaches both handlers, so this popup ignores any later events from
        /// the screen.
        /// </summary>
        void Close()
        {
            _screenShower.Hide();
            _screen.Close -= OnClose;
            _screen.OkClicked -= OnOkClicked;
        }
    }
}
