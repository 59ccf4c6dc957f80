/*
 * Shows the free-life-for-video screen and returns a task that is true after OK and false after
 * any other close. The first handler to run hides the screen and removes both subscriptions.
 */
using System.Threading.Tasks;
using BelviRen.Menu;
using BelviRen.Social.Services;

namespace BelviRen.Lobby
{
    public class FreeLiveForVideo
    {
        private readonly IScreenShower _screenShower;
        private readonly MenuNodesFactory _menuNodesFactory;
        private readonly TaskCompletionSource<bool> _taskSource;
        private FreeLiveForVideoScreen _screen;


        public FreeLiveForVideo(IScreenShower screenShower, MenuNodesFactory menuNodesFactory)
        {
            _screenShower = screenShower;
            _menuNodesFactory = menuNodesFactory;
            // One task per instance; calling Show again returns a task that may already be
            // completed.
            _taskSource = new TaskCompletionSource<bool>();
        }


        public Task<bool> Show()
        {
            _screen = new FreeLiveForVideoScreen();
            _screen.Create(_menuNodesFactory);
            _screen.OkClicked += OnOkClicked;
            _screen.Close += OnClose;
            _screenShower.Show(_screen);

            return _taskSource.Task;
        }


        private void OnOkClicked()
        {
            // Close runs first, so the Close event the screen raises after OkClicked finds no
            // listener here.
            Close();
            _taskSource.TrySetResult(true);
        }


        private void OnClose()
        {
            Close();
            _taskSource.TrySetResult(false);
        }


        /// <summary>
        /// Hides before detaching; with both handlers gone, later events from the screen are
        /// ignored.
        /// </summary>
        private void Close()
        {
            _screenShower.Hide();
            _screen.Close -= OnClose;
            _screen.OkClicked -= OnOkClicked;
        }
    }
}
