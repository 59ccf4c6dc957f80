/*
 * Turns the rate-us screen into a Task<bool>: true when OK is clicked and false when the close
 * button is clicked. Each click plays the button sound, hides the screen and unhooks both handlers
 * before setting the result.
 */
using System.Threading.Tasks;
using BelviRen.Common;
using BelviRen.Menu;
using BelviRen.Social.Services;

namespace BelviRen.Lobby
{
    class RateUsPopup
    {
        private readonly IScreenShower _screenShower;
        private readonly MenuNodesFactory _menuNodesFactory;
        private readonly TaskCompletionSource<bool> _taskSource;
        private RateUsScreen _screen;

        internal RateUsPopup(IScreenShower screenShower, MenuNodesFactory menuNodesFactory)
        {
            _screenShower = screenShower;
            _menuNodesFactory = menuNodesFactory;
            _taskSource = new TaskCompletionSource<bool>();
        }

        public Task<bool> Show()
        {
            _screen = new RateUsScreen();
            _screen.Create(_menuNodesFactory);

            _screen.OkClicked += OnOkClicked;
            _screen.CloseClicked += OnCloseClicked;
            // Only the two click events complete the task, so it stays pending until one of them
            // is raised.
            _screenShower.Show(_screen);
            return _taskSource.Task;
        }

        private void OnOkClicked()
        {
            SoundsCommon.PlayButtonClick();
            Close();
            _taskSource.TrySetResult(true);
        }

        private void OnCloseClicked()
        {
            SoundsCommon.PlayButtonClick();
            Close();
            // TrySetResult keeps the first answer if both events ever fire.
            _taskSource.TrySetResult(false);
        }

        private void Close()
        {
            _screenShower.Hide();
            _screen.OkClicked -= OnOkClicked;
            _screen.CloseClicked -= OnCloseClicked;
        }
    }
}
