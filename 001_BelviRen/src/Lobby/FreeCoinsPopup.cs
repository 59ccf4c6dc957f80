/*
 * Turns the free-coins screen into an awaitable choice. Show displays it and returns a task that
 * becomes true when OK is pressed and false when the screen closes any other way. Whichever
 * handler fires first hides the screen and detaches both handlers.
 */
using System.Threading.Tasks;
using BelviRen.Menu;
using BelviRen.Social.Services;


namespace BelviRen.Lobby
{
    public class FreeCoinsPopup
    {
        private readonly IScreenShower _screenShower;
        private readonly MenuNodesFactory _menuNodesFactory;
        private readonly TaskCompletionSource<bool> _taskSource;
        private GetFreeCoinsScreen _screen;


        public FreeCoinsPopup(IScreenShower screenShower, MenuNodesFactory menuNodesFactory)
        {
            _screenShower = screenShower;
            _menuNodesFactory = menuNodesFactory;
            _taskSource = new TaskCompletionSource<bool>();
        }


        public Task<bool> Show()
        {
            _screen = new GetFreeCoinsScreen();
            _screen.Create(_menuNodesFactory);
            _screen.OkClicked += OnOkClicked;
            _screen.Close += OnClose;
            _screenShower.Show(_screen);

            return _taskSource.Task;
        }


        private void OnOkClicked()
        {
            // The screen raises Close right after OkClicked; detaching here keeps that from
            // reaching OnClose and calling Hide again.
            Close();
            _taskSource.TrySetResult(true);
        }


        private void OnClose()
        {
            Close();
            _taskSource.TrySetResult(false);
        }


        /// <summary>
        /// Relies on _screen having been set by Show, the only place the handlers are attached.
        /// </summary>
        private void Close()
        {
            _screenShower.Hide();
            _screen.Close -= OnClose;
            _screen.OkClicked -= OnOkClicked;
        }
    }
}
