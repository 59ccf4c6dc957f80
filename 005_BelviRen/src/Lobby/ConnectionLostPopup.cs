/*
 * Shows a connection-lost screen and returns a task that completes when the screen closes. The
 * screen closes itself on any touch that its base handling leaves unaccepted. The popup then hides
 * the screen, unhooks its handler and resolves the task.
 */
using System.Threading.Tasks;
using Pulse.Events;
using BelviRen.Menu;
using BelviRen.Social.Services;
using BelviRen.Social.Utils;
using BelviRen.Utils;

namespace BelviRen.Lobby
{
    public class ConnectionLostPopup
    {
        private readonly IScreenShower _screenShower;
        private readonly MenuNodesFactory _menuNodesFactory;
        private readonly TaskCompletionSource<NullType> _taskSource;
        private ConnectionLostScreen _screen;

        public ConnectionLostPopup(IScreenShower screenShower, MenuNodesFactory menuNodesFactory)
        {
            _screenShower = screenShower;
            _menuNodesFactory = menuNodesFactory;
            _taskSource = new TaskCompletionSource<NullType>();
        }

        public Task Show()
        {
            _screen = new ConnectionLostScreen();
            _screen.Create(_menuNodesFactory);
            _screen.Close += OnClose;
            _screenShower.Show(_screen);

            return _taskSource.Task;
        }

        private void OnClose()
        {
            _screenShower.Hide();
            _screen.Close -= OnClose;

            // TrySetResult keeps a second Close event from throwing.
            _taskSource.TrySetResult(NullType.Value);
        }
    }

    internal class ConnectionLostScreen: Screen
    {
        public void Create(MenuNodesFactory menuNodesFactory)
        {
            // No top panel is passed for this screen.
            Create(menuNodesFactory, null);
        }

        protected override Pulse.Scene.Node CreateNode(MenuNodesFactory menuNodesFactory)
        {
            return menuNodesFactory.CreateOopsNode();
        }

        protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Pulse.Scene.Node node)
        {
            menuNodesFactory.DestroyOopsNode(node);
        }

        public override void SendEvent(AbstractTouchEvent e)
        {
            base.SendEvent(e);

            // Only TouchEvent instances are checked, after the base screen has had the chance to
            // accept them; an unaccepted one closes the screen.
            if (e is TouchEvent)
            {
                if (!e.IsAccepted)
                    FireClose();
            }
        }
    }
}
