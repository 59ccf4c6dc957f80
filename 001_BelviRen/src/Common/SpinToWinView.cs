/*
 * Presents the wheel screen: it finds the sector, label and button nodes in a factory-built node
 * tree and forwards button clicks as plain events. It also runs the spin animation through a
 * WheelSpinAction driven by an ActionActivator. The controller calls SpinWheel to start a spin and
 * StopWheel to land it on a chosen sector, and the payment mode decides which button state names
 * are sent. Sector indexes are fixed by the order of the lookups in InitializeControls.
 */
namespace BelviRen.Common
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Menu;
    using Pulse.Actions;
    using Pulse.Events;
    using Pulse.Scene;
    using Lobby;


    internal class SpinToWinView : Screen
    {
        /// <summary>
        /// The stop is given this number of full turns. The other two constants are passed
        /// unchanged to each new WheelSpinAction.
        /// </summary>
        private const int FullSpinsBeforeStop = 3;
        private const double MaxWheelSpeed = 1.2;
        private const int AcceleratingTime = 100;

        /// <summary>
        /// The empty default delegates mean the buttons can be invoked even when nobody has
        /// subscribed, and removing every subscriber still leaves the no-op.
        /// </summary>
        private Action _spinBtnClicked = () => { };
        private Action _backBtnClicked = () => { };

        private ButtonNode _backBtn;
        private ButtonNode _spinBtn;
        private TextRendererNode _gemsText, _freeText;
        private Node _wheel;
        private Node[] _sectors;
        /// <summary>
        /// Only sectors 2, 3, 4, 7, 8 and 9 get a text node. These are the life, coin and gem
        /// sectors in the controller's prize map.
        /// </summary>
        private Dictionary<int, MultilineTextRendererNode> _sectorsText;
        private ActionActivator _activator;
        private WheelSpinAction _action;
        private bool _isFreeMode;


        public event Action SpinBtnClicked
        {
            add { _spinBtnClicked += value; }
            remove { _spinBtnClicked -= value; }
        }


        public event Action BackBtnClicked
        {
            add { _backBtnClicked += value; }
            remove { _backBtnClicked -= value; }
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


        /// <summary>
        /// The order of these lookups defines what sector index 0 to 9 means. It must match the
        /// controller's prize maps and the angle used by StopWheel.
        /// </summary>
        protected override void InitializeControls(Node node)
        {
            base.InitializeControls(node);

            _wheel = node.FindById<Node>("progress_sector");
            
            _sectorsText = new Dictionary<int, MultilineTextRendererNode>(10);
            _sectors = new Node[10];
            _sectors[0] = _wheel.FindById<Node>("sec_light_violett");
            _sectors[1] = _wheel.FindById<Node>("sec_violett");
            _sectors[2] = _wheel.FindById<Node>("sec_blue");
            _sectors[3] = _wheel.FindById<Node>("sec_light_blue");
            _sectors[4] = _wheel.FindById<Node>("sec_green");
            _sectors[5] = _wheel.FindById<Node>("sec_dark_green");
            _sectors[6] = _wheel.FindById<Node>("sec_yelow");
            _sectors[7] = _wheel.FindById<Node>("sec_orange");
            _sectors[8] = _wheel.FindById<Node>("sec_red");
            _sectors[9] = _wheel.FindById<Node>("sec_pink");
            _sectorsText[2] = _wheel.FindById<MultilineTextRendererNode>("helmet_blue");
            _sectorsText[3] = _wheel.FindById<MultilineTextRendererNode>("coins_blue");
            _sectorsText[4] = _wheel.FindById<MultilineTextRendererNode>("gems_green");
            _sectorsText[7] = _wheel.FindById<MultilineTextRendererNode>("helmet_orange");
            _sectorsText[8] = _wheel.FindById<MultilineTextRendererNode>("coins_red");
            _sectorsText[9] = _wheel.FindById<MultilineTextRendererNode>("gems_pink");

            _gemsText = node.FindById<TextRendererNode>("gems_btn");
            _freeText = node.FindById<TextRendererNode>("free_click");

            _backBtn = node.FindById<ButtonNode>("btn_back");
            _spinBtn = node.FindById<ButtonNode>("btn_free");

            // These are detached again in DeinitializeControls.
            _backBtn.Clicked += OnBackBtnClicked;
            _spinBtn.Clicked += OnSpinBtnClicked;
        }

        
        protected override void DeinitializeControls(Node node)
        {
            base.DeinitializeControls(node);

            _backBtn.Clicked -= OnBackBtnClicked;
            _spinBtn.Clicked -= OnSpinBtnClicked;
        }


        /// <summary>
        /// Indexes without a text node are skipped, so setting values on all ten sectors never
        /// throws.
        /// </summary>
        public void SetSectorPrizeValue(int sector, int value)
        {
            MultilineTextRendererNode node;
            if (_sectorsText.TryGetValue(sector, out node))
            {
                node.Text = value.ToString();
            }
        }


        /// <summary>
        /// A fresh action and activator are created for each spin. StopWheel relies on the ones
        /// from the latest call, so it must follow SpinWheel.
        /// </summary>
        public void SpinWheel()
        {
            _action = new WheelSpinAction(_wheel, AcceleratingTime, MaxWheelSpeed);
            _activator = new ActionActivator(_node.Game);
            _activator.Action = _action;
            _activator.Start();
        }


        /// <summary>
        /// The target is measured back from 360 by whole sectors. With ten sectors of 36 each,
        /// sector 3 gives 360 - 108 = 252. Because of ConfigureAwait(false), the activator may be
        /// stopped without returning to the captured context.
        /// </summary>
        public async Task StopWheel(int sector)
        {
            await _action
                .StopWheel(360 - sector * SectorAngle, FullSpinsBeforeStop)
                .ConfigureAwait(false);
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
        /// The ten sectors give 36 per sector. It depends on _sectors, so it is only valid after
        /// InitializeControls.
        /// </summary>
        public float SectorAngle { get { return 360f / SectorsCount; } }
        public int SectorsCount { get { return _sectors.Length; } }

        
        public void ModeGems()
        {
            // Gems mode uses the "2" state names, and the flag chooses the matching pair in the
            // disable and enable methods.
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
            // Both buttons stop taking touches until EnableButtons. The spin button's visual state
            // follows the current payment mode.
            _spinBtn.StateMachine.SendEvent(new ParamEvent<string>(_isFreeMode ? "dis" : "dis2"));
            _spinBtn.IsTouchable = false;
            _backBtn.IsTouchable = false;
        }


        public void EnableButtons()
        {
            _spinBtn.StateMachine.SendEvent(new ParamEvent<string>(_isFreeMode ? "up" : "up2"));
            _spinBtn.IsTouchable = true;
            _backBtn.IsTouchable = true;
        }


        /// <summary>
        /// Sends "show" to every sector node, returning them to their default state after a spin.
        /// </summary>
        public void SectorsDefaultMode()
        {
            for (int i = 0; i < SectorsCount; i++)
			{
				_sectors[i].StateMachine.SendEvent(new ParamEvent<string>("show"));
			}
        }


        protected virtual void OnSpinBtnClicked()
        {
            _spinBtnClicked();                        
        }


        protected virtual void OnBackBtnClicked()
        {
            // Subscribers run before FireClose, so the controller sees the click before the base
            // screen handles its own close.
            _backBtnClicked();
            FireClose();
        }
    }
}
