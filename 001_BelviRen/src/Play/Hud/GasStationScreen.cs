/*
 * Runs a HUD gas station popup where the player spends gems on boosters, up to a configured
 * number, and picks a music channel. Create stores the config, profile holder, restore count and
 * analytics service, then hands off to the base Create; the overrides below supply the node and
 * wire its controls. Each booster button toggles between "up" and "selected", charging or
 * refunding the same gem price, and reaching the limit disables the remaining "up" buttons. On
 * close, the chosen boosters and the restore count go out through the two events, one exchange
 * event per booster is tracked, and the profile is saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pulse;
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Lobby;
using BelviRen.Lobby.Exchange;
using BelviRen.Lobby.Shop;
using BelviRen.Menu;
using BelviRen.Play.Boosters;
using BelviRen.Social.Analytics;
using BelviRen.Social.Analytics.Events;
using BelviRen.Social.Services;
using BelviRen.Utils;
using Event = Pulse.Events.Event;

namespace BelviRen.Play.Hud
{
    class GasStationScreen : HudSubPanel
    {
        /// <summary>
        /// Price label ids; every label shows the same price, so their order does not matter.
        /// </summary>
        private readonly string[] _texts = { "priceExtraKill", "priceFirePower", "priceMagnet", "priceNitro"};
        private readonly string[] _buttonNames = { "btnExtraKill", "btnFirePower", "btnMegaMagnet", "btnSuperNitro" };
        /// <summary>
        /// Parallel to _buttonNames: the button at position i buys or returns _boosters[i], so both
        /// arrays must keep the same order and length.
        /// </summary>
        private readonly Boosters.Booster.Type[] _boosters = { Boosters.Booster.Type.ExtraKillScore, Booster.Type.SuperDoubleshot, Booster.Type.MegaMagnet, Booster.Type.SuperNitro };

        private ButtonNode _chboxHipHop;
        private ButtonNode _chboxDance;
        private ButtonNode _chboxWildRadio;
        private ButtonNode[] _buttons;
        private Action[] _buttonActions;
        private CurrenciesConfig _currenciesConfig;
        /// <summary>
        /// Number of boosters currently bought on this screen; compared against
        /// GasStationMaxSelectedItems to disable the other buttons.
        /// </summary>
        private int _selectedButtons;
        /// <summary>
        /// Passed to GetGasStationCost, so every price on the screen depends on it; it only changes
        /// on close.
        /// </summary>
        private int _restoresCount;
        private List<Boosters.Booster.Type> _purchasedBoosters;
        private IUserInfoHolder _userInfoHolder;
        private Node _stateBox;
        private IAnalyticsService _analyticsService;
        private string _exchangeId;
        /// <summary>
        /// Price of the most recent purchase, reported in every analytics event sent on close.
        /// </summary>
        private int _cost;

        public event Action<int> GasStationPopupBtnPressed = delegate { };
        public event Action<List<Booster.Type>> BoostersPurchased = delegate { };
        
        public void Create(MenuNodesFactory menuNodesFactory, TopPanel topPanel, CurrenciesConfig currenciesConfig, 
            IUserInfoHolder userInfoHolder, int restoreCount, IAnalyticsService analyticsService)
        {
            _currenciesConfig = currenciesConfig;
            _restoresCount = restoreCount;
            _userInfoHolder = userInfoHolder;
            _analyticsService = analyticsService;
            // One token per Create, shared by all exchange events from this visit.
            _exchangeId = ClientEventsSender.GenerateEventToken();
            Create(menuNodesFactory, topPanel);
        }

        protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
        {
            return menuNodesFactory.GetGasStationNode();
        }

        protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
        {
            menuNodesFactory.DestroyGasStationNode(node);
        }

        protected override void InitializeControls(Node node)
        {
            _chboxHipHop = _node.FindById<ButtonNode>("checkboxHipHop");
            _chboxDance = _node.FindById<ButtonNode>("checkboxDanceMix");
            _chboxWildRadio = _node.FindById<ButtonNode>("checkboxWildRadio");
            _stateBox = _node.FindById<Node>("stateBox");

            _chboxHipHop.Clicked += ChboxHipHopOnClicked;
            _chboxDance.Clicked += ChboxDanceOnClicked;
            _chboxWildRadio.Clicked += ChboxWildRadioOnClicked;

            // Labels are filled before the buttons are wired, so the prices show as soon as the
            // node is set up.
            UpdateItemsCost();

            _buttons = new ButtonNode[_buttonNames.Length];
            _buttonActions = new Action[_buttonNames.Length];
            _purchasedBoosters = new List<Booster.Type>();
            
            for (int i = 0; i < _buttonNames.Length; i++)
            {
                var buttonName = _buttonNames[i];
                var button = node.FindById<ButtonNode>(buttonName);

                // The C# for-loop variable is shared across iterations, so each lambda needs its
                // own copy or all would see the final index.
                var closureIndex = i;
                var action = new Action(() => OnButtonClicked(closureIndex, button));
                _buttons[i] = button;
                // The exact delegate is kept because DeinitializeControls must unsubscribe the
                // same instance; a new lambda would not match.
                _buttonActions[i] = action;
                button.Clicked += action;
            }

            _stateBox.StateMachine.SendEvent(GameSounds.GameMusic);
            
            base.InitializeControls(node);
        }

        protected override void DeinitializeControls(Node node)
        {
            base.DeinitializeControls(node);

            for (var i = 0; i < _buttons.Length; i++)
            {
                var button = _buttons[i];
                var action = _buttonActions[i];
                button.Clicked -= action;
            }
        }

        private void ChboxWildRadioOnClicked()
        {
            _stateBox.StateMachine.SendEvent(new ParamEvent<string>("wildRadio"));
            GameSounds.StopMusic();
            GameSounds.PlayMusic("wildRadio");
        }

        private void ChboxDanceOnClicked()
        {
            _stateBox.StateMachine.SendEvent(new ParamEvent<string>("dance_mix"));
            GameSounds.StopMusic();
            GameSounds.PlayMusic("dance_mix");
        }

        private void ChboxHipHopOnClicked()
        {
            _stateBox.StateMachine.SendEvent(new ParamEvent<string>("hipHop"));
            GameSounds.StopMusic();
            GameSounds.PlayMusic("hipHop");
        }

        public void SwitchToState(string state)
        {
            _node.StateMachine.SendEvent(new ParamEvent<string>(state));
        }
        private void OnButtonClicked(int index, Node node)
        {
            HandleButtonsClick(node, index);
        }

        private void HandleButtonsClick(Node node, int index)
        {
            // Only the first active state is checked.
            var stateId = node.StateMachine.GetActiveStates().First().Id;

            // Disabled buttons do nothing, not even a label refresh.
            if (stateId == "dis")
            {
                return; 
            }

            if (stateId == "up")
            {
                // If PayGems fails, nothing is selected but the labels and button states are still
                // refreshed below.
                int cost = _currenciesConfig.GetGasStationCost(_restoresCount);
                if (_userInfoHolder.Profile.PayGems(cost))
                {
                    _selectedButtons++;
                    _purchasedBoosters.Add(_boosters[index]);
                    _cost = cost;
                    node.StateMachine.SendEvent(new ParamEvent<string>("selected"));
                }
            }
            else
            {
                // Any state other than "dis" or "up" counts as selected. The refund uses the same
                // _restoresCount as the charge, so the player gets back exactly what was paid.
                _selectedButtons--;
                // Each button maps to a distinct booster type, so this removes only that button's
                // entry.
                _purchasedBoosters.Remove(_boosters[index]);
                int cost = _currenciesConfig.GetGasStationCost(_restoresCount);
                _userInfoHolder.Profile.AddGems(cost, true);
                node.StateMachine.SendEvent(new ParamEvent<string>("up"));
            }

            UpdateItemsCost();

            HandleSelectedButtons();
        }

        private void HandleSelectedButtons()
        {
            // Example with a limit of 2: the second purchase turns the two remaining "up" buttons
            // to "dis"; returning one drops the count to 1 and sets them back to "up".
            if (_selectedButtons >= _currenciesConfig.GasStationMaxSelectedItems)
            {
                SwitchButtonStates("up", "dis");
            }
            else
            {
                SwitchButtonStates("dis", "up");
            }
        }

        private void SwitchButtonStates(string from, string to)
        {
            foreach (var button in _buttons)
            {
                var stateId = button.StateMachine.GetActiveStates().First().Id;

                if (stateId == from)
                {
                    button.StateMachine.SendEvent(new ParamEvent<string>(to));
                }
            }
        }

        protected override void OnCloseClicked()
        {
            // The restore count rises by one per visit with any purchase, however many boosters
            // were bought, which raises the next visit's price.
            if (_selectedButtons > 0)
            {
                _restoresCount++;
            }

            // Handlers get the live list before the analytics loop and the profile save run.
            BoostersPurchased(_purchasedBoosters);
            GasStationPopupBtnPressed(_restoresCount);

            foreach (var purchasedBooster in _purchasedBoosters)
            {
                // Each booster is logged as quantity 1 at _cost, the last price charged.
                _analyticsService.TrackEvent(new ExchangeEvent(
                    _userInfoHolder, _exchangeId, ExchangeScreen.Source.GasStation, purchasedBooster.ToString(),
                    1, Currency.Gems, _cost));
            }

            _userInfoHolder.SaveProfile();
            base.OnCloseClicked();
        }

        private void UpdateItemsCost()
        {
            foreach (var text in _texts)
            {
                var textNode = _node.FindById<TextRendererNode>(text);
                // The price depends only on _restoresCount, so every label gets the same value.
                var cost = _currenciesConfig.GetGasStationCost(_restoresCount);
                textNode.EditedLine.Text = cost.ToCommaSeparatedString();
            }
        }
    }
}
