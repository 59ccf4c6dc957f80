/*
 * Asks the player to rate the game and returns a Task<bool>: true after the OK button and false
 * after the close button. The screen raises its own OkClicked or CloseClicked event and then
 * FireClose. The popup reacts to those two events rather than to Close: it plays a click sound,
 * calls Hilde, detaches both handlers, then sets the result. Unlike the other popups, this screen
 * does not override SendEvent, so touches that no control accepts do not close it.
 */
using System.Threading.Tasks;

using BelviRen.Common;
using BelviRen.Menu;
using BelviRen.Social.Services;
using BelviRen.Utils;

namespace BelviRen.Lobby
{
    internal class RateUsPopup
    {
        private readonly IScreenShower _screenShower;
        private readonly MenuNodesFactory _menuNodesFactory;

        /// <summary>
        /// Only the first result sticks; TrySetResult ignores any later click.
        /// </summary>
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

            _screenShower.Show(_screen);

            return _taskSource.Task;
        }

        private void OnOkClicked()
        {
            SoundsCommon.PlayButtonClick();
            // Closing before completing the task means the screen is hidden and unhooked before
            // continuations that may run inline inside TrySetResult.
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
            _screenShower.Hilde();

            // Both handlers are removed whichever button closed the popup, so the other button
            // cannot set a second result.
            _screen.OkClicked -= OnOkClicked;
            _screen.CloseClicked -= OnCloseClicked;
        }
    }

    internal class RateUsScreen : Screen
    {
        private Pulse.Scene.ButtonNode _okBtn;
        private Pulse.Scene.ButtonNode _closeBtn;

        /// <summary>
        /// The empty delegates let these events be invoked with no subscribers without a null
        /// check.
        /// </summary>
        public event System.Action OkClicked = () => { };
        public event System.Action CloseClicked = () => { };

        public void Create(MenuNodesFactory menuNodesFactory)
        {
            Create(menuNodesFactory, null);
        }

        protected override Pulse.Scene.Node CreateNode(MenuNodesFactory menuNodesFactory)
        {
            return menuNodesFactory.CreateRateUsNode();
        }

        protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Pulse.Scene.Node node)
        {
            menuNodesFactory.DestroyRateUsNode(node);
        }

        protected override void InitializeControls(Pulse.Scene.Node node)
        {
            base.InitializeControls(node);

            _okBtn = node.FindById<Pulse.Scene.ButtonNode>("okBtn");
            _closeBtn = node.FindById<Pulse.Scene.ButtonNode>("closeBtn");

            _okBtn.Clicked += OnOkClicked;
            _closeBtn.Clicked += OnCloseClicked;
        }

        protected override void DeinitializeControls(Pulse.Scene.Node node)
        {
            // Handlers are detached before base cleanup, which reverses the order used in
            // InitializeControls.
            _okBtn.Clicked -= OnOkClicked;
            _closeBtn.Clicked -= OnCloseClicked;

            base.DeinitializeControls(node);
        }

        private void OnOkClicked()
        {
            // The button event is raised before FireClose, so the popup records the answer before
            // the screen's own close handling runs.
            OkClicked();

            FireClose();
        }

        private void OnCloseClicked()
        {
            CloseClicked();

            FireClose();
        }
    }
}
