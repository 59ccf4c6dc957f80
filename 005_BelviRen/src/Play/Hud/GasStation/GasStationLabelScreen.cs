/*
 * Shows the gas station label in the HUD, with the total count of free boosters taken from the
 * profile. It raises BtnGasStationPressed when its button is clicked and GasStationLabelClosed
 * when the enter action of the "countDown" state finishes. Tutorial mode applies while the profile
 * has not seen the gas station tutorial: the constructor then grants one of each of the four free
 * boosters before counting them, and no timer is started. Outside tutorial mode, a one-shot 5000
 * ms timer sends "anim" to the label's state machine. InitializeControls and DeinitializeControls
 * attach and detach the same handlers.
 */
using BelviRen.Menu;
using Pulse;
using Pulse.Events;
using Pulse.Fsm;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Social.Services;
using System;
using System.Linq;

namespace BelviRen.Play.Hud.GasStation
{
    class GasStationLabelScreen : HudSubPanel
    {
        private AbstractState _countDownState;
        private ButtonNode _btnGasStation;
        private Node _freeCountNode;
        private readonly int _freeCount;
        private readonly bool _gasStationTutorialSeen;
        private GameTimer _timer;
        /// <summary>
        /// How long the label waits before "anim" is sent, outside tutorial mode only.
        /// </summary>
        private const float WaitInDefaultStateMilliseconds = 5000f;
        /// <summary>
        /// Both events start with empty delegates, so raising them with no subscribers does not
        /// throw.
        /// </summary>
        public event Action GasStationLabelClosed = () => {};
        public event Action BtnGasStationPressed = () => {};

        public GasStationLabelScreen(IUserInfoHolder userInfoHolder)
        {
            var profile = userInfoHolder.Profile;
            _gasStationTutorialSeen = profile.GasStationTutorialSeen;
            // The grant happens before counting, so the shown total includes it; a profile with no
            // free boosters shows 4.
            if (TutorialMode)
            {
                AddBoosters(profile);
            }
            // The total is fixed at construction, so later changes to the profile are not shown.
            _freeCount = profile.FreeMegaMagnet + profile.FreeSuperNitro + profile.FreeFirePower + profile.FreeExtraKillScore;
        }

        public bool TutorialMode { get { return !_gasStationTutorialSeen; } }

        /// <summary>
        /// Changes the profile's counters directly, adding one to each.
        /// </summary>
        private void AddBoosters(Profile profile)
        {
            ++profile.FreeMegaMagnet;
            ++profile.FreeSuperNitro;
            ++profile.FreeFirePower;
            ++profile.FreeExtraKillScore;
        }

        public void Create(MenuNodesFactory menuNodesFactory)
        {
            Create(menuNodesFactory, null);
        }

        protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
        {
            return menuNodesFactory.GetGasStationLabelNode();
        }

        protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
        {
            menuNodesFactory.DestroyGasStationLabelNode(node);
        }

        protected override void InitializeControls(Node node)
        {
            base.InitializeControls(node);
            _btnGasStation = node.FindById<ButtonNode>("btnGasStation");
            _countDownState = node.StateMachine.FindStateById("countDown");
            _freeCountNode = node.FindById("free");
            // The count text is always set, but the "show" event is sent only for a positive
            // count, so a zero count stays in the default state.
            _freeCountNode.FindById<TextRendererNode>("freeScore").TextLineRenderer.Text = _freeCount.ToString();
            if (_freeCount > 0)
            {
                _freeCountNode.StateMachine.SendEvent(new ParamEvent<string>("show"));
            }
            _btnGasStation.Clicked += OnBtnGasStationPressed;
            _countDownState.EnterAction.Done += OnGasStationLabelClosed;
            if (!TutorialMode)
            {
                _timer = new GameTimer(WaitInDefaultStateMilliseconds, GameTimer.TimerMode.Once);
                _timer.Elapsed += () => node.StateMachine.SendEvent(new ParamEvent<string>("anim"));
                _timer.Start();
            }
        }

        protected override void DeinitializeControls(Node node)
        {
            base.DeinitializeControls(node);
            _btnGasStation.Clicked -= OnBtnGasStationPressed;
            _countDownState.EnterAction.Done -= OnGasStationLabelClosed;
            // The timer exists only when the label was initialized outside tutorial mode.
            if (_timer != null)
            {
                _timer.Stop();
            }
        }

        public string GetCurrentState()
        {
            // Reads the id of the first active substate inside the first active top-level state;
            // if that state is not an ExclusiveState, the as-cast gives null and the next line
            // throws.
            ExclusiveState mainState = _node.StateMachine.GetActiveStates().First() as ExclusiveState;
            return mainState.GetActiveStates().First().Id;
        }

        private void OnBtnGasStationPressed()
        {
            BtnGasStationPressed();
        }

        private void OnGasStationLabelClosed()
        {
            GasStationLabelClosed();
        }
    }
}
