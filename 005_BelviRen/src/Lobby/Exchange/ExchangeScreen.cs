/*
 * Shows a six-button exchange page for lives, gems or coins and turns a button press into a
 * purchase. Create stores the profile, config and state, then UpdateView loads the page's
 * resources through the operation executor, builds the node tree and fills the buttons with rates.
 * Lives and gems take their rates from a server payment page when the holder has one, and from
 * CurrenciesConfig otherwise; coins always use the config. A click is logged to analytics and then
 * routed either to a money purchase through PurchaseOperation, which closes the screen on success,
 * or to a gem-based conversion.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Pulse;
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Common.Lobby.Shop.Enums;
using BelviRen.Common.Social.Analytics;
using BelviRen.Common.Social.Analytics.Events;
using BelviRen.Common.Social.Operations;
using BelviRen.Menu;
using BelviRen.Network.Utils;
using BelviRen.Payments;
using BelviRen.Social;
using BelviRen.Social.Analytics;
using BelviRen.Social.Network.Api.Payment.Dto;
using BelviRen.Social.Operations;
using BelviRen.Utils;

namespace BelviRen.Lobby.Exchange
{
    public class ExchangeScreen : Screen
    {
        public enum State
        {
            Lives,
            Gems,
            Coins
        }

        /// <summary>
        /// The order must match State's numeric values, because InitializeControls indexes this
        /// array with (int)_state. For example, Gems is 1, so it picks "gems" and looks up buttons
        /// such as "gemsByBtn_0".
        /// </summary>
        private static readonly string[] States = {"lives", "gems", "coins"};

        /// <summary>
        /// Only TopBar is used in this class; it is passed to CurrencyPopup.
        /// </summary>
        public enum Source
        {
            TopBar,
            SpinToWin,
            PopUp,
            GasStation,
            RaceStart
        }

        /// <summary>
        /// The container node that InitializeControls searches for the buttons and value labels.
        /// </summary>
        private Node _shop;

        /// <summary>
        /// Sets the size of the three control arrays. Every rate list passed to SetRates, and every
        /// index a click can produce, must cover at least six entries, or the indexing throws
        /// IndexOutOfRangeException.
        /// </summary>
        private const int ButtonsCount = 6;

        private readonly Bootstrapper _bootstrapper;
        private readonly IAnalyticsService _analyticsService;
        private readonly IGenericEventsFactory _eventsFactory;

        private CurrenciesConfig _config;
        private State _state;
        private Profile _profile;

        /// <summary>
        /// Filled in InitializeControls with index-aligned entries: button i, value label i and
        /// price label i all describe the same package.
        /// </summary>
        private readonly ButtonNode[] _buttons = new ButtonNode[ButtonsCount];
        private readonly TextRendererNode[] _values = new TextRendererNode[ButtonsCount];
        private readonly TextRendererNode[] _prices = new TextRendererNode[ButtonsCount];
        private readonly IPaymentPageHolder _paymentPageHolder;
        private readonly IOperationExecutor _operationExecutor;

        /// <summary>
        /// Defaults to an empty delegate, so AskBtnClicked can invoke it without a null check. It
        /// is raised only from the lives page's "askBtn".
        /// </summary>
        public Action OnAskClicked = () => {};

        public ExchangeScreen(IPaymentPageHolder paymentPageHolder, IOperationExecutor operationExecutor, TopPanel topPanel, Bootstrapper bootstrapper, IAnalyticsService analyticsService, IGenericEventsFactory eventsFactory)
        {
            _paymentPageHolder = paymentPageHolder;
            _operationExecutor = operationExecutor;
            _topPanel = topPanel;
            _bootstrapper = bootstrapper;
            _analyticsService = analyticsService;
            _eventsFactory = eventsFactory;
        }

        public State CurrentState { get { return _state; } }

        /// <summary>
        /// The state chosen here decides which resources load, which button ids are looked up and
        /// which rate source SetRates and DoExchange read.
        /// </summary>
        public async Task Create(MenuNodesFactory menuNodesFactory, Profile profile, CurrenciesConfig config, State state)
        {
            _profile = profile;
            _config = config;
            _state = state;
            await UpdateView(menuNodesFactory);
        }

        private async Task UpdateView(MenuNodesFactory menuNodesFactory)
        {
            // Clears a node left from an earlier load, so that only the new load result decides
            // what CreateNode uses.
            if (_node != null)
            {
                Destroy();
                _node = null;
            }

            // The loaded node may be null; CreateNode then falls back to the factory's exchange
            // node for the state.
            _node = await _operationExecutor.StartOperation<LoadPaymentPageResourcesOperation, Node>(_state);
            if (_node != null)
            {
                _node.Initialize();
            }

            // SetRates runs after this call because it writes into the controls that
            // InitializeControls gathers from the built tree.
            Create(menuNodesFactory, _topPanel);
            SetRates(_state);
        }

        private void SetRates(State state)
        {
            // With a payment page, lives and gems convert its options through ToProductPackage.
            // Without one, lives use the config's int rows and gems use the config's
            // ProductPackage list. Coins never use a payment page.
            switch (state)
            {
                case State.Lives:
                    if (_paymentPageHolder.HasLivesPaymentPage)
                    {
                        SetRates(_paymentPageHolder.LivesPaymentPage.PaymentOptions.Select(PaymentOptionEx.ToProductPackage).ToArray());
                    }
                    else
                    {
                        SetRates(_config.Lives);
                    }
                    break;
                case State.Coins:
                    SetRates(_config.Coins);
                    break;
                case State.Gems:
                    SetRates(_paymentPageHolder.HasGemsPaymentPage ? _paymentPageHolder.GemsPaymentPage.PaymentOptions.Select(PaymentOptionEx.ToProductPackage).ToArray() : _config.Gems);
                    break;
            }
        }

        /// <summary>
        /// Each row is [count, price]; for example, row {500, 10} shows "500" as the value and "10"
        /// as the price. Every button is put in its "up" state and any sale badge is set to
        /// "empty", because these rows carry no sale or best-buy data.
        /// </summary>
        private void SetRates(int[][] rates)
        {
            for (int i = 0; i < ButtonsCount; i++)
            {
                int count = rates[i][0];
                int price = rates[i][1];

                _values[i].Text = count.ToCommaSeparatedString();
                _prices[i].Text = price.ToCommaSeparatedString();
                _buttons[i].StateMachine.SendEvent(new ParamEvent<string>("up"));
                var badge = _buttons[i].FindById("badge_2");
                if (badge != null)
                {
                    badge.StateMachine.SendEvent(new ParamEvent<string>("empty"));
                }
            }
        }

        /// <summary>
        /// Lives buttons first get "up3". A best-buy package then gets "up2", which is sent last.
        /// The sale badge is shown with its percent only when Sale &gt; 0. The price is formatted
        /// with the invariant culture, so 4.99 shows with a dot in every locale.
        /// </summary>
        private void SetRates(CurrenciesConfig.ProductPackage[] rates)
        {
            for (int i = 0; i < ButtonsCount; i++)
            {
                var rate = rates[i];
                if (_state == State.Lives)
                {
                    _buttons[i].StateMachine.SendEvent(new ParamEvent<string>("up3"));
                }

                _prices[i].Text = rate.Price.ToString(CultureInfo.InvariantCulture);
                _values[i].Text = rate.Count.ToCommaSeparatedString();
                if (rate.Sale > 0)
                {
                    var badge = _buttons[i].FindById("badge_2");
                    if (badge != null)
                    {
                        badge.StateMachine.SendEvent(new ParamEvent<string>("show"));
                        var text = badge.FindById<TextRendererNode>("percent");
                        text.Text = rate.Sale.ToString();
                    }
                }
                if (rate.BestBuy)
                {
                    _buttons[i].StateMachine.SendEvent(new ParamEvent<string>("up2"));
                }
            }
        }

        protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
        {
            // When the loaded resource is a bare texture, it is wrapped: the factory builds the
            // state's exchange node and the texture goes into that node's "imagePlaceholder"
            // child. Any other non-null resource is used as the whole node.
            var imageNode = _node as TextureNode;
            if (imageNode != null)
            {
                var node = menuNodesFactory.CreateExchangeNode(_state.ToString());
                var placeholder = node.FindById("imagePlaceholder");
                SetBackGroundImage(imageNode, placeholder);
                return node;
            }
            return _node ?? menuNodesFactory.CreateExchangeNode(_state.ToString());
        }

        /// <summary>
        /// Sizes the texture to the placeholder's parallel projection width and height, truncated
        /// to int (a width of 512.8 becomes 512), and then parents it there. With no placeholder,
        /// the texture is left unattached.
        /// </summary>
        private void SetBackGroundImage(TextureNode node, Node placeholder)
        {
            if (placeholder != null)
            {
                node.TextureRenderer.Size = new Size((int) placeholder.RenderSupport.DefaultProjectionState.Description.ParallelProjection.Width,
                    (int) placeholder.RenderSupport.DefaultProjectionState.Description.ParallelProjection.Height);
                placeholder.AddChild(node);
            }
        }

        protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
        {
            menuNodesFactory.DestroyExchangeNode(node);
        }

        protected override void InitializeControls(Node node)
        {
            _shop = node.FindById("shop");
            for (int i = 0; i < ButtonsCount; i++)
            {
                // A for loop's i is one variable shared by all iterations, so the click handler
                // captures this per-iteration copy; capturing i directly would make every button
                // see 6.
                int buttonIndex = i;
                string currency = States[(int)_state];
                _buttons[buttonIndex] = _shop.FindById<ButtonNode>(string.Format("{0}ByBtn_{1}", currency, buttonIndex));
                _buttons[buttonIndex].Clicked += () => DoExchange(buttonIndex);
                _prices[buttonIndex] = _buttons[buttonIndex].FindById<TextRendererNode>(string.Format("price_{0}", buttonIndex));
                _values[buttonIndex] = _shop.FindById<TextRendererNode>(string.Format("{0}_{1}", currency, buttonIndex));
            }

            // Only the server-backed lives page switches the caption to "byLive".
            if (_state == State.Lives && _paymentPageHolder.HasLivesPaymentPage)
            {
                _shop.FindById("shop_text").StateMachine.SendEvent(new ParamEvent<string>("byLive"));
            }

            // Ask button.
            if (_state == State.Lives)
            {
                // The handler is attached only when the node exists, so a page without "askBtn"
                // has no ask action.
                var button = node.FindById<ButtonNode>("askBtn");
                if (button != null)
                {
                    button.Clicked += AskBtnClicked;
                }
            }

            base.InitializeControls(node);
        }

        private void AskBtnClicked()
        {
            OnAskClicked();
        }

        /// <summary>
        /// Logs the analytics event before the purchase, so the attempt is recorded even if the
        /// purchase later fails. The subfeature is the package amount as text; a null amount
        /// becomes an empty string.
        /// </summary>
        private async void DoExchange(int buttonIndex)
        {
            SoundsCommon.PlayButtonClick();

            _analyticsService.TrackEvent(_eventsFactory.CreatePredefined(_state.GetActionEventName(_paymentPageHolder))
                .AddEventValue(_state.GetActionStartEventValue(_paymentPageHolder))
                .AddEventInitiator(_topPanel.EventInitiator)
                .AddFeatureId(GetFeatureId())
                .AddSubfeature(GetAmount(buttonIndex).ToString()));

            switch (_state)
            {
                case State.Lives:
                    if (_paymentPageHolder.HasLivesPaymentPage)
                    {
                        await BuyForMoney(_paymentPageHolder.LivesPaymentPage.PaymentOptions[buttonIndex]);
                    }
                    else
                    {
                        BuyForGems(_config.Lives[buttonIndex], Currency.Lives);
                    }
                    break;
                case State.Coins:
                    BuyForGems(_config.Coins[buttonIndex], Currency.Coins);
                    break;
                case State.Gems:
                    // Without a gems payment page, the config package is converted to a
                    // PaymentOption typed as gems, so both sources go through the same purchase
                    // path.
                    await BuyForMoney(_paymentPageHolder.HasGemsPaymentPage ? _paymentPageHolder.GemsPaymentPage.PaymentOptions[buttonIndex] : _config.Gems[buttonIndex].ToPaymentOption(OptionType.Gems));
                    break;
            }
        }

        /// <summary>
        /// Returns the gems page id for gems, and the lives page id only when a lives page exists;
        /// every other case yields null.
        /// </summary>
        private string GetFeatureId()
        {
            switch (_state)
            {
                case State.Gems:
                    return _paymentPageHolder.GetGemsPaymentPageId().ToString();
                case State.Lives:
                    return _paymentPageHolder.HasLivesPaymentPage ? _paymentPageHolder.GetLivesPaymentPageId().ToString() : null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Follows the same rate source that SetRates chose. It returns the payment option's
        /// EndValue when a page exists, and otherwise the count from column 0 of the config row or
        /// the config gems package's Count.
        /// </summary>
        private double? GetAmount(int buttonIndex)
        {
            switch (_state)
            {
                case State.Lives:
                    return _paymentPageHolder.HasLivesPaymentPage ? _paymentPageHolder.LivesPaymentPage.PaymentOptions[buttonIndex].EndValue : _config.Lives[buttonIndex][0];
                case State.Coins:
                    return _config.Coins[buttonIndex][0];
                case State.Gems:
                    return _paymentPageHolder.HasGemsPaymentPage ? _paymentPageHolder.GemsPaymentPage.PaymentOptions[buttonIndex].EndValue : _config.Gems[buttonIndex].ToPaymentOption(OptionType.Gems).EndValue;
                default:
                    throw new NotSupportedException("Not supported button index.");
            }
        }

        /// <summary>
        /// package is a config row laid out as [count, gem cost]. If PayGems returns false, the
        /// method returns without adding anything, and only Coins and Lives receive an amount.
        /// </summary>
        private void BuyForGems(int[] package, Currency itemType)
        {
            int bonus = package[1];
            int count = package[0];
            if (_profile.Gems >= bonus)
            {
                CurrencyPopup currencyPopup = _bootstrapper.Resolve<CurrencyPopup>();

                currencyPopup.Create(_menuNodesFactory, itemType, _profile, _config, _analyticsService, Source.TopBar);
                currencyPopup.Initialize(count, package);
                ShowPopup(currencyPopup);
            }
            else
            {
                if (!_profile.PayGems(bonus))
                {
                    return;
                }

                switch (itemType)
                {
                    case Currency.Coins:
                        _profile.AddCoins(count);
                        break;
                    case Currency.Lives:
                        _profile.AddLives(count, true);
                        break;
                }
            }
        }

        /// <summary>
        /// The tracking source is BuyCurrencyPage for gems and GasStation for every other state,
        /// including lives bought with money. The screen closes only when PurchaseOperation returns
        /// true; a failed or cancelled purchase leaves it open.
        /// </summary>
        private async Task BuyForMoney(PaymentOption paymentOption)
        {
            var purchaseTrackingData = new PurchaseTrackingData
            {
                Source = _state == State.Gems ? PaymentSource.BuyCurrencyPage : PaymentSource.GasStation,
                Initiator = GenericEvent.EventInitiator.PaymentPage
            };
            var result = await _operationExecutor.StartOperation<PurchaseOperation, bool>(paymentOption, purchaseTrackingData);
            if (result)
            {
                FireClose();
            }
        }
    }

}
