/*
 * A menu screen announcing that a feature unlocks at a given level. InitializeControls writes the
 * level, drives the node's state machine into the state that matches the feature and wires the OK
 * button. OK raises OkClicked and closes the screen. A touch that no control accepts also closes
 * it.
 */
using System;
using Pulse;
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Menu;
using BelviRen.Menu.Screens;

namespace BelviRen.Lobby
{
    internal class UnlockScreen : Menu.Screen
    {
        readonly int _level;
        readonly LevelsConfig.Feature _feature;
        ButtonNode _okBtn;

        /// <summary>
        /// Indexed by the feature's integer value, so the order here must follow the
        /// LevelsConfig.Feature values; a value past the end throws during InitializeControls.
        /// </summary>
        public readonly string[] States = new[]
        {
            "Scoreboard", "unlockPrice", "Continue", "challengeUnlock", "Boosters", "unlockSpin ", "Count",
            "UpgradeCarPopup", "RewardedVideosAvailableFromLevel","LooserPopup"
        };

        public event Action OkClicked = () => { };

        public UnlockScreen(LevelsConfig.Feature feature, int level)
        {
            _level = level;
            _feature = feature;
        }

        public void Create(MenuNodesFactory menuNodesFactory)
        {
            Create(menuNodesFactory, null);
        }

        protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
        {
            return menuNodesFactory.CreateUnlockNode();
        }

        protected override void InitializeControls(Node node)
        {
            base.InitializeControls(node);

            var state = States[(int) _feature];
            var text = node.FindById<TextRendererNode>("txtlevel");
            text.EditedLine.Text = _level.ToString();

            // The state name chosen from States is sent as the event, so the node shows the layout
            // for that feature.
            node.StateMachine.SendEvent(new ParamEvent<string>(state));
            _okBtn = node.FindById<ButtonNode>("okBtn");
            _okBtn.Clicked += OnOkClicked;
        }

        protected override void DeinitializeControls(Node node)
        {
            base.DeinitializeControls(node);
            _okBtn.Clicked -= OnOkClicked;
        }

        void OnOkClicked()
        {
            // OkClicked fires before FireClose, so listeners can tell OK apart from a plain close.
            OkClicked();
            FireClose();
        }

        protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
        {
            menuNodesFactory.DestroyUnlockNode(node);
        }

        public override void SendEvent(AbstractTouchEvent e)
        {
            base.SendEvent(e);
            // A touch left unaccepted after the base has dispatched it closes the screen, so
            // tapping outside the controls dismisses it.
            if (e is TouchEvent && !e.IsAccepted)
            {
                FireClose();
            }
        }
    }
}
