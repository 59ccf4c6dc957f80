/*
 * Wraps the yes/no screen as an awaitable question. Show builds the screen, subscribes to its yes,
 * no and close events and hands it to the screen shower. The returned task yields true for yes and
 * false for no or close. The task source is created once per popup, so each instance answers only
 * once and a second Show returns the same task.
 */
using System.Threading.Tasks;
using BelviRen.Common;
using BelviRen.Menu;
using BelviRen.Social.Services;

namespace BelviRen.Lobby
{
    public class AreYouSurePopup
    {
        private readonly IScreenShower _screenShower;
        private readonly MenuNodesFactory _menuNodesFactory;
        private readonly TaskCompletionSource<bool> _taskSource;
        private AreYouSureScreen _screen;

        public AreYouSurePopup(IScreenShower screenShower, MenuNodesFactory menuNodesFactory)
        {
            _screenShower = screenShower;
            _menuNodesFactory = menuNodesFactory;
            _taskSource = new TaskCompletionSource<bool>();
        }

        public Task<bool> Show()
        {
            _screen = new AreYouSureScreen();
            _screen.Create(_menuNodesFactory);
            _screen.YesClicked += OnYesClicked;
            _screen.NoClicked += OnNoClicked;
            _screen.Close += OnCloseClicked;
            _screenShower.Show(_screen);

            return _taskSource.Task;
        }

        private void OnNoClicked()
        {
            SoundsCommon.PlayButtonClick();
            Close();
            _taskSource.TrySetResult(false);
        }

        private void OnYesClicked()
        {
            SoundsCommon.PlayButtonClick();
            Close();
            _taskSource.TrySetResult(true);
        }

        private void OnCloseClicked()
        {
            // Only resolves the task; hiding and unsubscribing happen in the yes and no paths, and
            // TrySetResult makes this a no-op if one of them has already answered.
            _taskSource.TrySetResult(false);
        }

        private void Close()
        {
            _screenShower.Hide();
            _screen.YesClicked -= OnYesClicked;
            _screen.NoClicked -= OnNoClicked;
            _screen.Close -= OnCloseClicked;
        }
    }
}
