/*
 * Shows the forced-upgrade screen through the injected shower and returns a task that completes on
 * the first touch the screen reports. Every touch, the first included, also raises OnClicked,
 * while the task stays completed from the first.
 */
using System;
using System.Threading.Tasks;
using BelviRen.Menu;
using BelviRen.Social.Services;
using BelviRen.Utils;


namespace BelviRen.Lobby
{
    internal class ForceUpgradePopup
    {
        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check.
        /// </summary>
        public event Action OnClicked = () => { };

        private readonly IForcedUpgradeShower _screenShower;
        private readonly MenuNodesFactory _menuNodesFactory;
        /// <summary>
        /// Created once per instance, so a second Show builds a new screen but returns this same
        /// task.
        /// </summary>
        private readonly TaskCompletionSource<NullType> _taskSource;
        private ForceUpgradeScreen _screen;


        public ForceUpgradePopup(IForcedUpgradeShower screenShower, MenuNodesFactory menuNodesFactory)
        {
            _screenShower = screenShower;
            _menuNodesFactory = menuNodesFactory;
            _taskSource = new TaskCompletionSource<NullType>();
        }


        public Task Show()
        {
            _screen = new ForceUpgradeScreen();
            _screen.Create(_menuNodesFactory);
            _screen.Clicked += OnClick;
            _screenShower.ShowUpgrade(_screen);

            return _taskSource.Task;
        }


        private void OnClick()
        {
            // TrySetResult ignores every touch after the first.
            _taskSource.TrySetResult(NullType.Value);
            OnClicked();
        }
    }
}
