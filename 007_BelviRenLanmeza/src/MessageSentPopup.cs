/*
 * Shows a MessageSentScreen and exposes its lifetime as a task. Show builds and displays the
 * screen and returns a task that completes when the screen raises Close.
 */
using System.Threading.Tasks;
using BelviRen.Menu;
using BelviRen.Social.Services;
using BelviRen.Utils;

namespace BelviRen.Lanmeza
{
    public class MessageSentPopup
    {
        readonly IScreenShower _screenShower;
        readonly MenuNodesFactory _menuNodesFactory;
        readonly TaskCompletionSource<NullType> _taskSource;

        MessageSentScreen _screen;

        public MessageSentPopup(IScreenShower screenShower, MenuNodesFactory menuNodesFactory)
        {
            _screenShower = screenShower;
            _menuNodesFactory = menuNodesFactory;
            _taskSource = new TaskCompletionSource<NullType>();
        }

        public Task Show()
        {
            _screen = new MessageSentScreen();
            _screen.Create(_menuNodesFactory);
            _screen.Close += OnClose;
            _screenShower.Show(_screen);

            // A second Show returns this same task, which stays completed once an earlier screen
            // has closed.
            return _taskSource.Task;
        }

        /// <summary>
        /// Unsubscribes before completing the task; TrySetResult does not throw if the task is
        /// already complete.
        /// </summary>
        private void OnClose()
        {
            _screenShower.Hide();
            _screen.Close -= OnClose;

            _taskSource.TrySetResult(NullType.Value);
        }
    }
}
