/*
 * Shows a payment screen, built from a scene name supplied by the caller, and returns a Task that
 * completes when it closes. The popup wires up the screen's Close event and hands the screen to
 * the shower. On close it calls Hilde, unsubscribes and completes the task. The screen has no
 * buttons of its own, so the only close path here is a touch event that none of its nodes
 * accepted.
 */
using System.Threading.Tasks;

using Pulse.Events;

using BelviRen.Common;
using BelviRen.Menu;
using BelviRen.Social.Services;
using BelviRen.Utils;

namespace BelviRen.Lobby
{
    internal class PaymentPopup
    {
        private readonly IScreenShower _screenShower;
        private readonly MenuNodesFactory _menuNodesFactory;

        private readonly TaskCompletionSource<Utils.NullType> _taskSource;
        private PaymentScreen _screen;

        internal PaymentPopup(IScreenShower screenShower, MenuNodesFactory menuNodesFactory)
        {
            _screenShower = screenShower;
            _menuNodesFactory = menuNodesFactory;

            _taskSource = new TaskCompletionSource<Utils.NullType>();
        }

        public Task Show(string name)
        {
            // The name is handed straight to CreatePaymentNode, so it picks which payment scene
            // gets built.
            _screen = new PaymentScreen(name);
            _screen.Create(_menuNodesFactory);
            _screen.Close += OnClose;

            _screenShower.Show(_screen);

            return _taskSource.Task;
        }

        private void OnClose()
        {
            _screenShower.Hilde();

            _screen.Close -= OnClose;

            // TrySetResult keeps a second close from throwing, because the task source belongs to
            // this popup instance.
            _taskSource.TrySetResult(Utils.NullType.Value);
        }
    }

    internal class PaymentScreen : Screen
    {
        private readonly string _sceneName;

        internal PaymentScreen(string sceneName)
        {
            _sceneName = sceneName;
        }

        public void Create(MenuNodesFactory menuNodesFactory)
        {
            Create(menuNodesFactory, null);
        }

        protected override Pulse.Scene.Node CreateNode(MenuNodesFactory menuNodesFactory)
        {
            return menuNodesFactory.CreatePaymentNode(_sceneName);
        }

        protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Pulse.Scene.Node node)
        {
            menuNodesFactory.DestroyPaymentNode(node);
        }

        public override void SendEvent(AbstractTouchEvent e)
        {
            // Running the base dispatch first sets IsAccepted for touches that controls in the
            // scene consumed.
            base.SendEvent(e);

            if (e is TouchEvent)
            {
                if (!e.IsAccepted)
                    FireClose();
            }
        }
    }
}
