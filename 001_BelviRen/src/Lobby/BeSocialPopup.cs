/*
 * Wraps a BeSocialScreen in an awaitable popup. Show builds the screen, fills in
 * GameConfig.FacebookReward, hands it to the screen shower and returns a task that completes with
 * true on OK and false on close. Each handler plays the click sound, hides the screen and unhooks
 * both handlers before setting the result. The task source is made once per instance, so one
 * instance answers a single Show.
 */
using System.Threading.Tasks;
using BelviRen.Common;
using BelviRen.Menu;
using BelviRen.Play;
using BelviRen.Social.Services;

namespace BelviRen.Lobby
{
    public class BeSocialPopup
    {
        readonly IScreenShower _screenShower;
        readonly MenuNodesFactory _menuNodesFactory;
        readonly GameConfig _gameConfig;
        readonly TaskCompletionSource<bool> _taskSource;
        BeSocialScreen _screen;   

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
            _screen.SetReward(_gameConfig.FacebookReward);
            _screen.OkClicked += OnOkClicked;
            _screen.CloseClicked += OnCloseClicked;
            _screenShower.Show(_screen);
            return _taskSource.Task;
        }

        void OnOkClicked()
        {
            SoundsCommon.PlayButtonClick();
            Close();
            // TrySetResult, unlike SetResult, does not throw if the task already holds a result.
            _taskSource.TrySetResult(true);
        }

        void OnCloseClicked()
        {
            SoundsCommon.PlayButtonClick();
            Close();
            _taskSource.TrySetResult(false);
        }

        void Close()
        {
            _screenShower.Hilde();
            _screen.OkClicked -= OnOkClicked;
            _screen.CloseClicked -= OnCloseClicked;
        }
    }
}
