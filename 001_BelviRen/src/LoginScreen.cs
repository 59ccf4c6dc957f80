/*
 * Shows the login screen while a loading task runs, then lets the player connect as a guest or
 * through the social connector. Once Update sees the loading task complete, a stored session token
 * hides the screen and marks it connected; without a token the buttons are shown. A failed social
 * connect shows the screen again. Update raises Exit a single time, once the screen is hidden, the
 * loading task has been cleared and a connection exists. Create must run before Start, because
 * Start uses the state machine holder.
 */
using System;
using System.Threading.Tasks;
using Pulse;
using Pulse.Content;
using Pulse.Events;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using BelviRen.Social;
using BelviRen.Social.Services;

namespace BelviRen
{
	public class LoginScreen : ILoginScreen
	{
		readonly ISocialConnector _socialConnector;
		readonly IAuthorizationHolder _authorizationHolder;

		Node _node;
		Node _stateMachineHolder;
		Task _loadingTask;
		bool _isFinished;
		bool _isConnected;
		bool _hasExited;
		/// <summary>
		/// The empty handler means Exit() can be raised without a null check.
		/// </summary>
		public event Action Exit = () => { };

		public LoginScreen(ISocialConnector socialConnector, IAuthorizationHolder authorizationHolder)
		{
			_socialConnector = socialConnector;
			_authorizationHolder = authorizationHolder;
		}

		public void Create(Game game, IContentManager contentManager, Task loadingTask)
		{
			_node = contentManager.Load<Node>("screenNode.anim.scene");
			var lanmezaConnect = _node.FindById<ButtonNode>("lanmezaConnect");
			var guestConnect = _node.FindById<ButtonNode>("guestConnect");
			_loadingTask = loadingTask;
			_stateMachineHolder = _node.FindById<Node>("nodeanim");
			_node.TransformModel.Position = Vector2D.Zero;
			lanmezaConnect.Clicked += OnConnectBtnClicked;
			guestConnect.Clicked += OnGuestBtnClicked;
			_node.Initialize();
		}

		void OnGuestBtnClicked()
		{
			Hide();
			_isConnected = true;
		}

		/// <summary>
		/// Hide sets _isFinished while Connect is awaited; if Connect throws, Show clears it, so
		/// the screen cannot exit.
		/// </summary>
		async void OnConnectBtnClicked()
		{
			Hide();
			try
			{
				await _socialConnector.Connect();
				_isConnected = true;
			}
			catch (Exception)
			{
				Show();
			}
		}

		public void SendEvent(AbstractTouchEvent e)
		{
			if (_node == null)
			{
				return;
			}
			_node.SendEvent(e);
		}

		public bool IsFinished()
		{
			// A guest click made during loading still waits until Update clears _loadingTask.
			return _isFinished && _loadingTask == null;
		}

		public void Start()
		{
			_isFinished = false;
			_stateMachineHolder.StateMachine.SendEvent(new ParamEvent<string>("connect"));
		}

		void Show()
		{
			_isFinished = false;
			_stateMachineHolder.StateMachine.SendEvent(new ParamEvent<string>("statick"));

		}

		void Hide()
		{
			_isFinished = true;
			_stateMachineHolder.StateMachine.SendEvent(new ParamEvent<string>("default"));
		}

		public void Dispose()
		{
			if (_node != null)
			{
				_node.Dispose();
			}
		}

		public void Update(GameTime time)
		{
			// The task is cleared after its first completed check, so the token decision runs only
			// once.
			if (_loadingTask != null && _loadingTask.IsCompleted)
			{
				_loadingTask = null;
				if (string.IsNullOrEmpty(_authorizationHolder.LanmezaSessionToken))
				{
					Show();
				}
				else
				{
					Hide();
					_isConnected = true;
				}
			}
			// _hasExited stops Exit from firing again on later frames.
			if (IsFinished() && _isConnected && !_hasExited)
			{
				Exit();
				_hasExited = true;
			}
			if (_node != null)
			{
				_node.Update(time);
			}
		}


		public void Draw(GameTime time, Batcher batcher)
		{
			if (_node != null)
			{
				_node.Draw(time, batcher);
			}
		}
	}
}
