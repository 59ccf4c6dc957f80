/*
 * Shows a popup saying the user has hit the invite limit and returns a task that completes once
 * the popup closes. Show builds the screen with the limit, subscribes to its Close event and hands
 * it to the screen shower. OnClose hides it, unsubscribes and completes the task. The task source
 * is made once per instance, so after the first close any later Show returns an already completed
 * task.
 */
using System.Threading.Tasks;
using BelviRen.Social.Services;
using BelviRen.Utils;
using BelviRen.Menu;

namespace BelviRen.Lobby
{
    public class TooManyInvitesPopup
    {
        private readonly IScreenShower _screenShower;
        private readonly MenuNodesFactory _menuNodesFactory;
        private readonly TaskCompletionSource<NullType> _taskSource;

        private TooManyInvitesScreen _screen;

        public TooManyInvitesPopup(IScreenShower screenShower, MenuNodesFactory menuNodesFactory)
        {
            _screenShower = screenShower;
            _menuNodesFactory = menuNodesFactory;
            _taskSource = new TaskCompletionSource<NullType> ();
        }

        public Task Show(int maxInvitesCount)
		{
			_screen = new TooManyInvitesScreen (maxInvitesCount);
			_screen.Create (_menuNodesFactory);
			_screen.Close += OnClose;
			_screenShower.Show (_screen);
			return _taskSource.Task;
		}

		void OnClose ()
		{
			_screenShower.Hide ();
			_screen.Close -= OnClose;
			// TrySetResult rather than SetResult, so a repeated close cannot throw on an already
			// completed task.
			_taskSource.TrySetResult (NullType.Value);
		}
    }
}
