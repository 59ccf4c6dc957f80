/*
 * Shows a screen telling the player the life request limit has been reached, and lets callers
 * await its closing. The popup builds the screen, shows it through the screen shower and returns a
 * task. The screen raises Close from its OK button or from an unaccepted touch. The popup then
 * hides it, unsubscribes and completes the task.
 */
using System.Threading.Tasks;
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Menu;
using BelviRen.Social.Services;
using BelviRen.Utils;

namespace BelviRen.Lobby
{
    public class TooManyLifeRequestsPopup
    {
        private readonly IScreenShower _screenShower;
        private readonly MenuNodesFactory _menuNodesFactory;

        /// <summary>
        /// This source is created once per popup, so each instance serves a single showing. After
        /// the first close, Show returns an already finished task.
        /// </summary>
        private readonly TaskCompletionSource<NullType> _taskSource;

        private TooManyLifeRequestsScreen _screen;

        public TooManyLifeRequestsPopup(IScreenShower screenShower, MenuNodesFactory menuNodesFactory)
        {
            _screenShower = screenShower;
            _menuNodesFactory = menuNodesFactory;
            _taskSource = new TaskCompletionSource<NullType>();
        }

        public Task Show(int maxAskCount)
        {
            _screen = new TooManyLifeRequestsScreen(maxAskCount);
            _screen.Create(_menuNodesFactory);
            _screen.Close += OnClose;
            _screenShower.Show(_screen);

            return _taskSource.Task;
        }

        private void OnClose()
        {
            _screenShower.Hide();
            _screen.Close -= OnClose;

            // TrySetResult does not throw if the task is already complete.
            _taskSource.TrySetResult(NullType.Value);
        }
    }

    internal class TooManyLifeRequestsScreen : Screen
    {
        private readonly int _maxAskCount;

        public TooManyLifeRequestsScreen(int maxAskCount)
        {
            _maxAskCount = maxAskCount;
        }

        public void Create(MenuNodesFactory menuNodesFactory)
        {
            Create(menuNodesFactory, null);
        }

        protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
        {
            var node = menuNodesFactory.CreateTooManyInvitesNode();

            var textLbl = node.FindById<TextRendererNode>("blocktxt");

            var button = node.FindById<ButtonNode>("okBtn");
            var icoNode = node.FindById<Node>("askInvite");
            // Switches the icon node's state machine by sending it the "live" event.
            icoNode.StateMachine.SendEvent(new ParamEvent<string>("live"));
            button.Clicked += FireClose;

            // The label shows only the limit number, so 5 renders as "5".
            textLbl.EditedLine.Text = _maxAskCount.ToString();

            return node;
        }

        protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
        {
            node.Dispose();
        }

        public override void SendEvent(AbstractTouchEvent e)
        {
            base.SendEvent(e);

            // A touch event that the base handling did not accept closes the popup, the same as
            // the OK button.
            if (e is TouchEvent && !e.IsAccepted)
            {
                FireClose();
            }
        }
    }
}
