/*
 * Shows a popup announcing a wheel prize and waits for it to be dismissed. WinPopup builds a
 * WinScreen, fills in the reward, shows it through the given screen shower and returns a task.
 * When the screen raises OkClicked, WinPopup hides it, unsubscribes and completes the task with
 * true. WinScreen loads the popup node, sends the reward description as a state event to its wheel
 * node and writes the amount into the text field for that reward type.
 */
using System;
using System.Threading.Tasks;
using BelviRen.Network.Utils;
using BelviRen.Social.Services;

namespace BelviRen.Common
{
    internal class WinPopup
    {
        private readonly IScreenShower _screenShower;
        private readonly Menu.MenuNodesFactory _menuNodesFactory;
        private readonly TaskCompletionSource<bool> _taskSource;

        private WinScreen _screen;

        internal WinPopup(IScreenShower screenShower, Menu.MenuNodesFactory menuNodesFactory)
        {
            _screenShower = screenShower;
            _menuNodesFactory = menuNodesFactory;
            _taskSource = new TaskCompletionSource<bool>();
        }

        /// <summary>
        /// The returned task completes when OK is pressed; until then the caller's await stays
        /// pending.
        /// </summary>
        public Task<bool> Show(RewardType type, int value)
        {
            _screen = new WinScreen();
            _screen.Create(_menuNodesFactory);
            _screen.SetReward(type, value);

            _screen.OkClicked += OnOkClicked;
            _screenShower.Show(_screen);
            return _taskSource.Task;
        }

        private void OnOkClicked()
        {
            SoundsCommon.PlayButtonClick();
            Close();
            // TrySetResult keeps the first result if completion is attempted more than once.
            _taskSource.TrySetResult(true);
        }

        private void OnCloseClicked()
        {
            SoundsCommon.PlayButtonClick();
            Close();
            _taskSource.TrySetResult(false);
        }

        /// <summary>
        /// Unsubscribing keeps a later OK click from running this handler again.
        /// </summary>
        private void Close()
        {
            _screenShower.Hide();
            _screen.OkClicked -= OnOkClicked;
        }
    }

    class WinScreen : Menu.Screen
    {
        public event Action OkClicked = delegate { };

        private Pulse.Scene.ButtonNode _okBtn;
        private Pulse.Scene.Node _wheel;
        private Pulse.Scene.TextRendererNode _coinsText;
        private Pulse.Scene.TextRendererNode _gemsText;
        private Pulse.Scene.TextRendererNode _lifesText;

        public void Create(Menu.MenuNodesFactory menuNodesFactory)
        {
            // No top panel is passed for this popup.
            Create(menuNodesFactory, null);
        }

        protected override Pulse.Scene.Node CreateNode(Menu.MenuNodesFactory menuNodesFactory)
        {
            return menuNodesFactory.CreateYouWonPopup();
        }

        protected override void DestroyNode(Menu.MenuNodesFactory menuNodesFactory, Pulse.Scene.Node node)
        {
            menuNodesFactory.DestroyYouWonPopup(node);
        }

        protected override void InitializeControls(Pulse.Scene.Node node)
        {
            base.InitializeControls(node);

            _okBtn = node.FindById<Pulse.Scene.ButtonNode>("okBtn");
            _lifesText = node.FindById<Pulse.Scene.TextRendererNode>("helmet");
            _coinsText = node.FindById<Pulse.Scene.TextRendererNode>("boosterCoins");
            _gemsText = node.FindById<Pulse.Scene.TextRendererNode>("boosterGems");
            _wheel = node.FindById<Pulse.Scene.Node>("wheel");
            _okBtn.Clicked += OnOkClicked;
        }

        public void SetReward(RewardType type, int value)
        {
            // The reward's description is used as the state name, so the wheel shows the image for
            // that reward.
            _wheel.StateMachine.SendEvent(new Pulse.Events.ParamEvent<string>(type.GetDescription()));

            // Only coins, lives and gems have a text field; any other type writes no number.
            if (type == RewardType.Coins)
            {
                _coinsText.EditedLine.Text = value.ToString();
            }
            else if (type == RewardType.Lifes)
            {
                _lifesText.EditedLine.Text = value.ToString();
            }
            else if (type == RewardType.Gems)
            {
                _gemsText.EditedLine.Text = value.ToString();
            }
        }

        protected override void DeinitializeControls(Pulse.Scene.Node node)
        {
            // The handler is removed before the base class tears the controls down.
            _okBtn.Clicked -= OnOkClicked;
            base.DeinitializeControls(node);
        }

        private void OnOkClicked()
        {
            OkClicked();
            FireClose();
        }
    }
}
