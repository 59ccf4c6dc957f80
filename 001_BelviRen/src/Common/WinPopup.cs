/*
 * Shows the win screen for one reward and lets callers await when the player dismisses it. Show
 * builds a WinScreen, fills in the reward, hooks its OK event and hands it to the screen shower.
 * It returns a task that completes with true once OK is pressed. The single TaskCompletionSource
 * is created in the constructor, so each popup instance yields one result.
 */
using System.Threading.Tasks;
using Pulse;
using BelviRen.Common;
using BelviRen.Lobby;
using BelviRen.Menu;
using BelviRen.Social.Services;
using BelviRen.Utils;

namespace BelviRen.Common
{
	class WinPopup
	{
		readonly IScreenShower _screenShower;
		readonly MenuNodesFactory _menuNodesFactory;
		readonly TaskCompletionSource<bool> _taskSource;

		WinScreen _screen;

		internal WinPopup(IScreenShower screenShower, MenuNodesFactory menuNodesFactory)
		{
			_screenShower = screenShower;
			_menuNodesFactory = menuNodesFactory;
			_taskSource = new TaskCompletionSource<bool>();
		}

		public Task<bool> Show(RewardType type, int value)
		{
			_screen = new WinScreen();
			_screen.Create(_menuNodesFactory);
			_screen.SetReward (type, value);
			_screen.OkClicked += OnOkClicked;
			_screenShower.Show(_screen);
			return _taskSource.Task;
		}

		void OnOkClicked()
		{
			SoundsCommon.PlayButtonClick();
			Close();
			// TrySetResult ignores any later result, so only the first completion counts and a
			// repeat call cannot throw.
			_taskSource.TrySetResult(true);
		}

		void OnCloseClicked()
		{
			SoundsCommon.PlayButtonClick();
			Close();
			_taskSource.TrySetResult(false);
		}

		void Close()
		{
			_screenShower.Hilde();			
			// Detaching here keeps a finished popup from reacting to further OK events raised by
			// the same screen.
			_screen.OkClicked -= OnOkClicked;
		}
	}
}
