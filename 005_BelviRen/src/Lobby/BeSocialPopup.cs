/*
 * Awaitable popup that offers the configured Facebook reward. Show builds the screen, writes
 * GameConfig.FacebookReward into it, subscribes to ok and close, and shows it. Ok resolves the
 * task with true and close with false; each plays a click sound, hides the screen and detaches the
 * handlers. Because the task source is created once, an instance answers only once.
 */
namespace BelviRen.Lobby
{
    using System.Threading.Tasks;
    using BelviRen.Common;
    using BelviRen.Menu;
    using BelviRen.Play;
    using BelviRen.Social.Services;

    public class BeSocialPopup
    {
        private readonly IScreenShower _screenShower;
        private readonly MenuNodesFactory _menuNodesFactory;
        private readonly GameConfig _gameConfig;
        private readonly TaskCompletionSource<bool> _taskSource;
        private BeSocialScreen _screen;

        public BeSocialPopup(IScreenShower screenShower, MenuNodesFactory menuNodesFactory, GameConfig gameConfig)
        {
            _screenShower = screenShower;
            _menuNodesFactory = menuNodesFactory;
            _gameConfig = gameConfig;
            _taskSource = new TaskCompletionSource<bool>();
        }

        public Task<bool> Show()
        {
            _screen = new BeSocialScreen();
            _screen.Create(_menuNodesFactory);
            // SetReward writes into a text node that BeSocialScreen looks up in
            // InitializeControls, so it has to run after Create has built those controls.
            _screen.SetReward(_gameConfig.FacebookReward);
            _screen.OkClicked += OnOkClicked;
            _screen.CloseClicked += OnCloseClicked;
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
