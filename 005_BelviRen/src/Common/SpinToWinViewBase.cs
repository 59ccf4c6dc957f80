/*
 * Shows the prize wheel screen and animates it. The screen node comes from the menu node factory,
 * and named child nodes are looked up when controls are initialized; subclasses supply the sector
 * nodes and their prize text map through InitializeSectors. Button clicks are forwarded as
 * SpinBtnClicked and BackBtnClicked. A spin starts a WheelSpinAction on a fresh activator, and
 * StopWheel later tells that same action to land on a sector, so SpinWheel must run first. The
 * current free or gem mode chooses the state names sent to the spin button.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Pulse;
using Pulse.Actions;
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Lobby;
using BelviRen.Menu;
using BelviRen.Utils;

namespace BelviRen.Common
{
    public abstract class SpinToWinViewBase : Screen
    {
        /// <summary>
        /// Number of whole turns the wheel makes after the stop request before it settles.
        /// </summary>
        private const int FullSpinsBeforeStop = 3;
        private const double MaxWheelSpeed = 1.2;
        private const int AcceleratingTime = 100;

        /// <summary>
        /// Starting with an empty delegate lets the event be raised even when no handler is
        /// attached.
        /// </summary>
        public event Action SpinBtnClicked = delegate {};
        public event Action BackBtnClicked = delegate {};

        private ButtonNode _backBtn;
        private ButtonNode _spinBtn;
        private TextRendererNode _gemsText;
        private TextRendererNode _freeText;
        
        protected Node _wheel;
        protected Node[] _sectors;
        protected Dictionary<int, MultilineTextRendererNode> _sectorsText;

        private ActionActivator _activator;
        private WheelSpinAction _action;
        /// <summary>
        /// Remembers the mode so DisableButtons and EnableButtons send the state names for free
        /// mode ("dis", "up") or for gem mode ("dis2", "up2").
        /// </summary>
        private bool _isFreeMode;

        protected abstract void InitializeSectors();

        protected SpinToWinViewBase()
        {
        }

        public void Create(MenuNodesFactory menuNodesFactory, TopPanel topPanel)
        {
            base.Create(menuNodesFactory, topPanel);
        }

        protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
        {
			return menuNodesFactory.CreateSpinToWinNode();
        }

        protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
        {
            menuNodesFactory.DestroySpinToWinNode(node);
        }

        protected override void InitializeControls(Node node)
        {
            base.InitializeControls(node);
			
			_wheel = node.FindById<Node>("progress_sector");
            // Called after _wheel is found, so subclasses can already use it.
            InitializeSectors();
            _gemsText = node.FindById<TextRendererNode>("gems_btn");
            _freeText = node.FindById<TextRendererNode>("free_click");
            _backBtn = node.FindById<ButtonNode>("btn_back");
            _spinBtn = node.FindById<ButtonNode>("btn_free");
            _backBtn.Clicked += OnBackBtnClicked;
            _spinBtn.Clicked += OnSpinBtnClicked;
        }

        protected override void DeinitializeControls(Node node)
        {
            base.DeinitializeControls(node);
            _backBtn.Clicked -= OnBackBtnClicked;
            _spinBtn.Clicked -= OnSpinBtnClicked;
        }

        public void SetSectorPrizeValue(int sector, int value)
        {
            // Sectors without a text entry are skipped.
            if (_sectorsText.TryGetValue(sector, out MultilineTextRendererNode txt))
            {
                txt.Text = value.ToCommaSeparatedString();
            }
        }

        public void SpinWheel()
        {
            // A new action and activator are made for each spin; StopWheel acts on the action made
            // here.
            _action = new WheelSpinAction(_wheel, AcceleratingTime, MaxWheelSpeed);
            _activator = new ActionActivator(_node.Game);
            _activator.Action = _action;
            _activator.Start();
        }

        public async Task StopWheel(int sector)
        {
            // With 8 sectors SectorAngle is 45, so sector 2 stops at 360 - 90 = 270 degrees after
            // three more full turns; ConfigureAwait(false) means stopping the activator does not
            // wait for the captured context.
            await _action.StopWheel(360 - sector * SectorAngle, FullSpinsBeforeStop).ConfigureAwait(false);
            _activator.Stop();
        }

        public void SetGemsText(string txt)
        {
            _gemsText.EditedLine.Text = txt;
        }

        public void SetFreeText(string txt)
        {
            _freeText.EditedLine.Text = txt;
        }

        /// <summary>
        /// Depends on _sectors, so it is only valid after InitializeSectors has run.
        /// </summary>
        public float SectorAngle => 360f / SectorsCount;

        public int SectorsCount => _sectors.Length;

        public void ModeGems()
        {
            _spinBtn.StateMachine.SendEvent(new ParamEvent<string>("up2"));
            _isFreeMode = false;
        }

        public void ModeFree()
        {
            _spinBtn.StateMachine.SendEvent(new ParamEvent<string>("up"));
            _isFreeMode = true;
        }

        public void DisableButtons()
        {
            _spinBtn.StateMachine.SendEvent(new ParamEvent<string>(_isFreeMode ? "dis" : "dis2"));
            // Both buttons stop taking touches so neither back nor spin can fire while the wheel
            // turns.
            _spinBtn.IsTouchable = false;
            _backBtn.IsTouchable = false;
        }

        public void EnableButtons()
        {
            _spinBtn.StateMachine.SendEvent(new ParamEvent<string>(_isFreeMode ? "up" : "up2"));
            _spinBtn.IsTouchable = true;
            _backBtn.IsTouchable = true;
        }

        public void SectorsDefaultMode()
        {
            for (int i = 0; i < SectorsCount; i++)
            {
                _sectors[i].StateMachine.SendEvent(new ParamEvent<string>("show"));
            }
        }

        protected virtual void OnSpinBtnClicked()
        {
            SpinBtnClicked();
        }

        protected virtual void OnBackBtnClicked()
        {
            BackBtnClicked();
            // The event is raised before the screen asks to be closed.
            FireClose();
        }
    }
}
