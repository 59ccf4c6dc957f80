/*
 * Shows a popup saying no reward videos are available and hands back a Task that completes when it
 * closes. Show builds the screen, listens for its Close event and passes it to the screen shower.
 * OnClose calls Hilde on the shower, detaches the handler and completes the task. The screen
 * raises Close when its OK button is clicked or when a touch is not accepted by any of its
 * controls. The task source is made once per popup, so calling Show again after a close returns an
 * already completed task.
 */
using System.Threading.Tasks;

using BelviRen.Menu;
using BelviRen.Social.Services;

namespace BelviRen.Lobby
{
    public class NoRewardVideosPopup
    {
        private readonly IScreenShower _screenShower;
        private readonly MenuNodesFactory _menuNodesFactory;

        /// <summary>
        /// Utils.NullType stands in for "no result"; only completion of the task matters to
        /// awaiters.
        /// </summary>
        private readonly TaskCompletionSource<Utils.NullType> _taskSource;
        private NoRewardVideosScreen _screen;

        public NoRewardVideosPopup(IScreenShower screenShower, MenuNodesFactory menuNodesFactory)
        {
            _screenShower = screenShower;
            _menuNodesFactory = menuNodesFactory;

            _taskSource = new TaskCompletionSource<Utils.NullType>();
        }

        public Task Show()
        {
            _screen = new NoRewardVideosScreen();
            _screen.Create(_menuNodesFactory);
            _screen.Close += OnClose;

            _screenShower.Show(_screen);

            return _taskSource.Task;
        }

        private void OnClose()
        {
            _screenShower.Hilde();

            // Detaching here keeps a later Close from the same screen from running OnClose twice.
            _screen.Close -= OnClose;

            // TrySetResult instead of SetResult, so a repeated completion does not throw.
            _taskSource.TrySetResult(Utils.NullType.Value);
        }
    }

    internal class NoRewardVideosScreen : Screen
    {
        private Pulse.Scene.ButtonNode _okBtn;

        public void Create(MenuNodesFactory menuNodesFactory)
        {
            Create(menuNodesFactory, null);
        }

        protected override void InitializeControls(Pulse.Scene.Node node)
        {
            base.InitializeControls(node);

            _okBtn = node.FindById<Pulse.Scene.ButtonNode>("okBtn");
            // Paired with the removal in DeinitializeControls so a re-created node does not
            // collect duplicate handlers.
            _okBtn.Clicked += OnOkClicked;
        }

        protected override void DeinitializeControls(Pulse.Scene.Node node)
        {
            base.DeinitializeControls(node);

            _okBtn.Clicked -= OnOkClicked;
        }

        private void OnOkClicked()
        {
            FireClose();
        }

        protected override Pulse.Scene.Node CreateNode(MenuNodesFactory menuNodesFactory)
        {
            return menuNodesFactory.CreateNoVideosNode();
        }

        protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Pulse.Scene.Node node)
        {
            menuNodesFactory.DestroyNoVideosNode(node);
        }

        public override void SendEvent(Pulse.Events.AbstractTouchEvent e)
        {
            // The base dispatch must run first, because it is what marks the event as accepted
            // when a control handled it.
            base.SendEvent(e);

            // Only TouchEvent instances are checked; other AbstractTouchEvent kinds never close
            // the popup.
            if (e is Pulse.Events.TouchEvent)
            {
                if (!e.IsAccepted)
                    FireClose();
            }
        }
    }
}
