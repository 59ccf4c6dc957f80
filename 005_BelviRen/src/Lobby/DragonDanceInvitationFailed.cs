/*
 * Shows an invitation-failed popup and lets the caller await its dismissal. Show builds the screen
 * from the menu node factory, subscribes to its Close event, passes it to the screen shower, and
 * returns a task. The screen fires Close on any touch event that its base handling left
 * unaccepted. OnClose then hides the screen, unsubscribes and completes the task.
 */
using System.Threading.Tasks;
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Menu;
using BelviRen.Social.Services;
using BelviRen.Utils;

namespace BelviRen.Lobby
{
	public class InvitaionFailedPopup
	{
		private readonly IScreenShower _screenShower;
		private readonly MenuNodesFactory _menuNodesFactory;
		private readonly TaskCompletionSource<NullType> _taskSource;
		private IvitaionFailedScreen _screen;


		public InvitaionFailedPopup(IScreenShower screenShower, MenuNodesFactory menuNodesFactory)
		{
			_screenShower = screenShower;
			_menuNodesFactory = menuNodesFactory;
			_taskSource = new TaskCompletionSource<NullType>();
		}
		
		
		public Task Show()
		{
			_screen = new IvitaionFailedScreen();
			_screen.Create(_menuNodesFactory);
			
			// The handler is subscribed before the screen is shown, so a touch during display
			// already reaches OnClose.
			_screen.Close += OnClose;

			_screenShower.Show(_screen);
			
			return _taskSource.Task;
		}


		private void OnClose()
		{
			_screenShower.Hide();

			_screen.Close -= OnClose;
			// TrySetResult does not throw if the task is already complete, so a repeated close is
			// harmless here.
			_taskSource.TrySetResult(NullType.Value);
		}
	}

	
	
	
	internal class IvitaionFailedScreen : Screen
	{
		public IvitaionFailedScreen()
		{
		}
		
		
		public void Create(MenuNodesFactory menuNodesFactory)
		{
			Create(menuNodesFactory, null);
		}


		protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
		{
			return menuNodesFactory.CreateIvitaionFailedNode();
		}


		protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
		{
			menuNodesFactory.DestroyIvitaionFailedNode(node);
		}


		public override void SendEvent(AbstractTouchEvent e)
		{
			base.SendEvent(e);
			// Only concrete TouchEvent instances that no handler accepted close the popup; other
			// touch event types pass through.
			if (e is TouchEvent && !e.IsAccepted)
			{
				FireClose();
			}
		}
	}
}
