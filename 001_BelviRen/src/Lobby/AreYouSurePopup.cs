/*
 * Shows a yes/no confirmation screen and returns a task with the answer: yes gives true, while no
 * and close give false. Yes and no play a click sound, hide the screen and unsubscribe the
 * handlers, whereas close only completes the task.
 */
using System.Threading.Tasks;
using BelviRen.Common;
using BelviRen.Menu;
using BelviRen.Social.Network.Api.Common.Dto;
using BelviRen.Social.Services;

namespace BelviRen.Lobby
{
	public class AreYouSurePopup
	{
		private readonly IScreenShower _screenShower;
		private readonly MenuNodesFactory _menuNodesFactory;
		/// <summary>
		/// Created once per popup, so only the first answer counts, and calling Show again returns
		/// the same completed task.
		/// </summary>
		private readonly TaskCompletionSource<bool> _taskSource;
		private AreYouSureScreen _screen;

		public AreYouSurePopup(IScreenShower screenShower, MenuNodesFactory menuNodesFactory)
		{
			_screenShower = screenShower;
			_menuNodesFactory = menuNodesFactory;
			_taskSource = new TaskCompletionSource<bool>();
		}

		public Task<bool> Show()
		{
			_screen = new AreYouSureScreen();
			_screen.Create(_menuNodesFactory);
			_screen.YesClicked += OnYesClicked;
			_screen.NoClicked += OnNoClicked;
			_screen.Close += OnCloseClicked;
			_screenShower.Show(_screen);
			return _taskSource.Task;
		}

		private void OnNoClicked()
		{
			SoundsCommon.PlayButtonClick();
			Close();
			_taskSource.TrySetResult(false);
		}

		private void OnYesClicked()
		{
			SoundsCommon.PlayButtonClick();
			Close();
			_taskSource.TrySetResult(true);
		}

		private void OnCloseClicked()
		{
			_taskSource.TrySetResult(false);
		}

		private void Close()
		{
			_screenShower.Hilde();
			_screen.YesClicked -= OnYesClicked;
			_screen.NoClicked -= OnNoClicked;
			_screen.Close -= OnCloseClicked;
		}
	}
}
