/*
 * Login screen that stays up while a loading task runs and then either shows the connect buttons
 * or moves on by itself. Update polls the task. Once it completes, an empty session token shows
 * the buttons through the "statick" state. Otherwise the screen hides and counts as connected.
 * Either button hides the screen and marks it connected, and the main button also raises Connect.
 * Update raises Exit once, when the screen is hidden, the loading task is cleared and a connection
 * was made.
 */
using System;
using System.Threading.Tasks;
using Pulse.Components;
using Pulse.Content;
using Pulse.Events;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using BelviRen.Social.Services;
using Pulse;

namespace BelviRen
{
    public class LoginScreen : ILoginScreen
    {
        private readonly IAuthorizationHolder _authorizationHolder;
        private Node _node;
		private Node _stateMachineHolder; 
		private Task _loadingTask;
		private bool _isFinished;
		private bool _isConnected;
		private bool _hasExited;

        public event Action Exit = () => {};
        public event Action Connect = () => {};

        public LoginScreen(IAuthorizationHolder authorizationHolder)
        {
            _authorizationHolder = authorizationHolder;
        }

        public void Create(Game game, IContentManager contentManager, Task loadingTask)
        {
            // The node is placed at the origin, and Initialize is called only after both button
            // handlers are attached.
            _node = contentManager.Load<Node>("screenNode.anim.scene");
            ButtonNode lanmezaConnectButton = _node.FindById<ButtonNode>("lanmezaConnect");
            ButtonNode guestConnectButton = _node.FindById<ButtonNode>("guestConnect");
			_loadingTask = loadingTask;
			_stateMachineHolder = _node.FindById<Node> ("nodeanim");
            _node.TransformModel.Position = Vector2D.Zero;
            lanmezaConnectButton.Clicked += OnConnectBtnClicked;
            guestConnectButton.Clicked += OnGuestBtnClicked;

			_node.Initialize ();
        }

        private void OnGuestBtnClicked()
        {
            Hide();
            _isConnected = true;
        }

        private async void OnConnectBtnClicked()
        {
			Hide();
            Connect();
			_isConnected = true;
        }

        public void SendEvent(AbstractTouchEvent e)
        {
            // Guards against touches that arrive before Create has loaded the node.
            if (_node == null) return;
            _node.SendEvent(e);
        }

        public bool IsFinished()
        {
            // A null task means Update has already seen it finish. Until then a hidden screen does
            // not count as finished.
            return _isFinished && _loadingTask == null;
        }

        /// <summary>
        /// Clears the finished flag and switches the animation holder to its "connect" state.
        /// </summary>
        public void Start()
        {
			_isFinished = false;
			_stateMachineHolder.StateMachine.SendEvent(new ParamEvent<string> ("connect"));
		}

		private void Show()
		{
			_isFinished = false;
			_stateMachineHolder.StateMachine.SendEvent(new ParamEvent<string> ("statick"));
		}

		private void Hide()
		{
			_isFinished = true;
			_stateMachineHolder.StateMachine.SendEvent(new ParamEvent<string> ("default"));
		}

        public void Dispose()
        {
            if (_node != null)
                _node.Dispose();
        }

        public void Update(GameTime time)
        {
			if (_loadingTask != null && _loadingTask.IsCompleted) 
			{
				_loadingTask = null;
				// Example: the user taps guest during loading, so finished and connected are both
				// true, but the task still blocks the exit. If the token then turns out empty,
				// Show clears finished and the buttons come back; the next tap hides the screen
				// and lets Exit fire.
				if (string.IsNullOrEmpty (_authorizationHolder.LanmezaSessionToken)) 
				{
					Show ();
				} 
				else 
				{
					Hide ();
					_isConnected = true;
				}
			}			 
			// _hasExited makes sure Exit is raised only once, even though this condition stays
			// true on later frames.
			if (IsFinished () && _isConnected && !_hasExited) 
			{
				Exit ();
				_hasExited = true;
			}
			if (_node != null)
	            _node.Update(time);
        }

        public void Draw(GameTime time, Batcher batcher)
        {
            if (_node != null)
                _node.Draw(time, batcher);
        }
    }
}
