/*
 * Drives one scrollable gas station offer: it wraps a prepared root node, finds its parts by id
 * and, on the first SetData, reads the model's state, prices and free count once to pick a
 * buy-button layout and attach click handlers. A buy click toggles the purchase: it charges coins
 * or gems (or nothing when free) and keeps a matching refund, and a second click runs that refund.
 * Tapping inside the item starts an open or close animation, and each frame pulse stretches the
 * root to follow the scroll button until the animation settles. Selected, BoughtForCurrency,
 * StartOffset and AnimFinished are written back into the model. SetData must come before the first
 * frame pulse or touch, because both handlers read _data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pulse;
using Pulse.Events;
using Pulse.Fsm;
using Pulse.MVC;
using Pulse.Scene;
using BelviRen.Common.MVC;
using BelviRen.Social.Services;
using BelviRen.Utils;

namespace BelviRen.Play.Hud.GasStation
{
    public class GasStationItemView : Node, IScrollItem<GasStationModel>
    {
        private readonly Node _scrollButton;
        private readonly TextRendererNode _mainPriceField;
        private readonly Node _animBg;
        private readonly Node _boosterStatesNode;
        private readonly Node _textStatesNode;
        /// <summary>
        /// Scroll button position at the previous frame pulse; OnUpdate subtracts it to get the
        /// button's movement in one frame.
        /// </summary>
        private Vector2D _animBtnInitialPosition;
        private Node _root;
        private string _state;
        private readonly ButtonNode _buyButton;
        private GasStationModel _data;
        private readonly IUserInfoHolder _userInfoHolder;
        private int _priceGems;
        /// <summary>
        /// Button Y and root height are captured when an animation starts, and the root's new
        /// height is the old height plus how far the button has moved since then.
        /// </summary>
        private float _btnStart;
        private float _rootHeight;
        private int _freeCount;
        /// <summary>
        /// State event that puts the buy button back to purchasable on unselect: "up1" for priced
        /// offers, "up_free" for free ones.
        /// </summary>
        private string _upStateName;
        private readonly TextRendererNode _freeCountField;
        private int _priceCoins;
        private GasStationItemState _buttonsState;
        private readonly ButtonNode _additionalBuyButton;
        private readonly Node _buttonStates;
        private readonly TextRendererNode _additionalPriceField;
        /// <summary>
        /// Makes SetupButtons run only once, so later SetData calls swap the model without
        /// attaching click handlers a second time.
        /// </summary>
        private bool _hasSetUpButtons;
        private readonly Node[] _views = new Node[1];
        /// <summary>
        /// Refund for the current purchase; a successful payment replaces it, and it starts as a
        /// no-op.
        /// </summary>
        private Action _uncheckAction = () => {};

        public GasStationItemView(Node root, IUserInfoHolder userInfoHolder) : base(root.Game, root.ContentManager)
        {
            _userInfoHolder = userInfoHolder;
            _root = root;
            _views[0] = this;
            AddChild(root);
            _root = root;
            _freeCountField = root.FindById<TextRendererNode>("freeScore");
            _scrollButton = root.FindById<Node>("scrollBtn");
            _animBtnInitialPosition = _scrollButton.TransformModel.Position;
            _animBg = root.FindById<Node>("animBg");
            _boosterStatesNode = root.FindById<Node>("boostersStates");
            _textStatesNode = root.FindById<Node>("textStates");
            _buyButton = root.FindById<ButtonNode>("buyBtn");
            _additionalBuyButton = _root.FindById<ButtonNode>("coinBtn");
            _mainPriceField = _buyButton.FindById<TextRendererNode>("price");
            _additionalPriceField = _additionalBuyButton.FindById<TextRendererNode>("price");
            _buttonStates = _root.FindById<Node>("btnStates");
            // Starting baselines only; each accepted tap captures them again.
            _btnStart = _scrollButton.TransformModel.Position.Y;
            _rootHeight = _root.BoundingRect.Height;
            _root.TouchEvent += ScrollButtonClicked;
            _root.FramePulse.FramePulsate += OnUpdate;
            _hasSetUpButtons = false;
        }

        /// <summary>
        /// A selected item has already been paid for, so the button counts as "up" (ready to buy)
        /// only while it is unselected.
        /// </summary>
        private bool IsBuyButtonUp { get { return !_data.Selected; } }
        private bool IsFree { get { return _freeCount > 0; } }

        /// <summary>
        /// Follows the root's bounding rect, which OnUpdate resizes while an animation runs.
        /// </summary>
        public Size ItemSize { get { return _root.BoundingRect.Size; } }
        public IReadOnlyList<Node> Views { get { return _views; } }

        private void ScrollButtonClicked(Node node, AbstractTouchEvent e)
        {
            var upEvent = e as UpEvent;

            // Only a touch release is handled, and taps are ignored until the current animation
            // has finished.
            if (upEvent != null && _data.AnimFinished)
            {
                // Turns the touch's screen location into item-local coordinates by subtracting
                // this node's world position, then checks it against the root's touchable area.
                Vector2D clickPosition = new Vector2D(upEvent.UpTouch.Location.X, upEvent.UpTouch.Location.Y) - TransformModel.WorldPosition;
                if (!_root.TouchableArea.Contains(new Point((int)clickPosition.X, (int)clickPosition.Y)))
                {
                    return;
                }
                // Takes the baseline again so the height tracking starts from the item's current
                // size.
                _btnStart = _scrollButton.TransformModel.Position.Y;
                _rootHeight = _root.BoundingRect.Height;
                _data.AnimFinished = false;
                // The first active animBg state picks the direction: "close_statick" means
                // collapsed, so the item opens and the button moves down; any other state closes
                // the item and moves the button up.
                string curState = _animBg.StateMachine.GetActiveStates().First().Id;
                if (curState == "close_statick")
                {
                    _animBg.StateMachine.SendEvent(new ParamEvent<string>("open"));
                    _scrollButton.StateMachine.SendEvent(new ParamEvent<string>("down"));
                }
                else
                {
                    _animBg.StateMachine.SendEvent(new ParamEvent<string>("close_anim"));
                    _scrollButton.StateMachine.SendEvent(new ParamEvent<string>("up"));
                }
            }
        }

        private void OnUpdate(float dt)
        {
            Vector2D delta = _scrollButton.TransformModel.Position - _animBtnInitialPosition;
            if (!_data.AnimFinished)
            {
                // Example: _rootHeight 100, _btnStart 20, button now at Y 50 gives a height of
                // 130; the width grows by this frame's horizontal button movement.
                var rootNewRect = new Rectangle(0, 0, _root.BoundingRect.Size.Width + (int)Math.Round(delta.X), (int)Math.Round(_rootHeight + _scrollButton.TransformModel.Position.Y - _btnStart));

                // The animation counts as done only when the active animBg state's enter action is
                // complete and the root already has the target height, which means the button did
                // not move vertically since the last pulse (after rounding).
                _data.AnimFinished = _animBg.StateMachine.GetActiveStates().First().EnterAction.IsDone && (_root.BoundingRect.Height == rootNewRect.Height);
                // Records the button's world X and its world Y plus its own height.
                _data.StartOffset = new Vector2D(_scrollButton.TransformModel.WorldPosition.X,
                                                 _scrollButton.TransformModel.WorldPosition.Y +
                                                 _scrollButton.BoundingRect.Size.Height);

                _root.BoundingRect = new Rectangle(0, 0, _root.BoundingRect.Size.Width + (int)Math.Round(delta.X), (int)Math.Round(_rootHeight + _scrollButton.TransformModel.Position.Y - _btnStart));
                // The touchable area follows the resized rect, so taps on the newly grown part are
                // accepted.
                _root.TouchableArea = _root.BoundingRect;
            }
            else
            {
                // Once settled, the root moves vertically by the button's movement in this frame.
                _root.TransformModel.Position = new Vector2D(_root.TransformModel.Position.X, _root.TransformModel.Position.Y + delta.Y);
            }
            // Stored so that the next delta covers one frame only.
            _animBtnInitialPosition = _scrollButton.TransformModel.Position;
        }

        public void SetData(GasStationModel data)
        {
            _data = data;
            // Button setup uses only the first model given; later models change just the data that
            // the handlers read.
            SetupButtons();
        }

        /// <summary>
        /// A positive free count wins no matter what the prices are; otherwise the nonzero prices
        /// decide. Example: FreeCount 0, coins 500, gems 0 gives OnlyCoins. Both prices zero with
        /// no free items throws ArgumentException.
        /// </summary>
        private GasStationItemState GetButtonsState()
        {
            if (IsFree)
            {
                return GasStationItemState.Free;
            }
            if (_priceCoins == 0 && _priceGems != 0)
            {
                return GasStationItemState.OnlyGems;
            }
            if (_priceCoins != 0 && _priceGems == 0)
            {
                return GasStationItemState.OnlyCoins;
            }
            if (_priceCoins != 0 && _priceGems != 0)
            {
                return GasStationItemState.GemsAndCoins;
            }
            throw new ArgumentException("Prices for gas station item have incorrect values.");
        }

        private void SetupButtons()
        {
            if (_hasSetUpButtons)
            {
                return;
            }
            _state = _data.State;
            _freeCount = _data.FreeCount;
            _priceGems = _data.PriceGems;
            _priceCoins = _data.PriceCoins;
            // The model's State string is sent as an event to both the booster and the text state
            // machines, which picks what they show.
            _boosterStatesNode.StateMachine.SendEvent(new ParamEvent<string>(_state));
            _textStatesNode.StateMachine.SendEvent(new ParamEvent<string>(_state));

            _buttonsState = GetButtonsState();
            switch (_buttonsState)
            {
                // Gems go on the main button and coins on the extra button, "twoBtn" shows both
                // buttons, and the extra button's currency icon is switched to coins.
                case GasStationItemState.GemsAndCoins:
                    _mainPriceField.TextLineRenderer.Text = _priceGems.ToCommaSeparatedString();
                    _additionalPriceField.TextLineRenderer.Text = _priceCoins.ToCommaSeparatedString();
                    _upStateName = "up1";
                    _buttonStates.StateMachine.SendEvent(new ParamEvent<string>("twoBtn"));
                    _additionalBuyButton.FindById<Node>("diamondCoin").StateMachine.SendEvent(new ParamEvent<string>("coins"));
                    _buyButton.Clicked += BuyForGems;
                    _additionalBuyButton.Clicked += BuyForCoins;
                    break;
                case GasStationItemState.OnlyGems:
                    _mainPriceField.TextLineRenderer.Text = _priceGems.ToCommaSeparatedString();
                    _upStateName = "up1";
                    _buyButton.Clicked += BuyForGems;
                    break;
                case GasStationItemState.OnlyCoins:
                    _buyButton.FindById<Node>("diamondCoin").StateMachine.SendEvent(new ParamEvent<string>("coins"));
                    _mainPriceField.TextLineRenderer.Text = _priceCoins.ToCommaSeparatedString();
                    _upStateName = "up1";
                    _buyButton.Clicked += BuyForCoins;
                    break;
                // Free offers hide the price and show the remaining free count instead.
                case GasStationItemState.Free:
                    _upStateName = "up_free";
                    _buyButton.StateMachine.SendEvent(new ParamEvent<string>(_upStateName));
                    _mainPriceField.Hidden = true;
                    _freeCountField.Hidden = false;
                    _freeCountField.TextLineRenderer.Text = _freeCount.ToCommaSeparatedString();
                    _buyButton.Clicked += BuyForFree;
                    break;
            }
            _hasSetUpButtons = true;
        }

        private void BuyForCoins()
        {
            // The result of PayCoins decides whether the item is selected; AddCoins with the same
            // price becomes the refund.
            HandleCheckButton(() => _userInfoHolder.Profile.PayCoins(_priceCoins), () => _userInfoHolder.Profile.AddCoins(_priceCoins), GasStationScreenBase.BoostersCurrency.Coins);
        }

        private void BuyForGems()
        {
            HandleCheckButton(() => _userInfoHolder.Profile.PayGems(_priceGems), () => _userInfoHolder.Profile.AddGems(_priceGems, true), GasStationScreenBase.BoostersCurrency.Gems);
        }

        private void BuyForFree()
        {
            // A free take always succeeds and has nothing to refund.
            HandleCheckButton(() => true, () => {}, GasStationScreenBase.BoostersCurrency.Free);
        }

        /// <summary>
        /// Toggles the item. When it is unselected, a successful check pays, selects the item,
        /// records the currency and keeps the refund. When it is selected, the stored refund runs
        /// instead of the one passed in, so a click on either button undoes the original payment.
        /// </summary>
        private void HandleCheckButton(Func<bool> check, Action uncheck, GasStationScreenBase.BoostersCurrency currency)
        {
            if (IsBuyButtonUp)
            {
                // A failed payment leaves the selection, the currency and the stored refund
                // unchanged.
                if (check != null && check())
                {
                    SelectItem();
                    _data.BoughtForCurrency = currency;
                    _uncheckAction = uncheck;
                }
            }
            else
            {
                if (_uncheckAction != null)
                {
                    _uncheckAction();
                    _data.BoughtForCurrency = GasStationScreenBase.BoostersCurrency.None;
                    UnSelectItem();
                }
            }
        }

        private void SelectItem()
        {
            _buyButton.StateMachine.SendEvent(new ParamEvent<string>("dis1"));
            // In the two-price layout the button group is also switched to "oneBtn" while the item
            // is selected.
            if (_buttonsState == GasStationItemState.GemsAndCoins)
            {
                _buttonStates.StateMachine.SendEvent(new ParamEvent<string>("oneBtn"));
            }
            _data.Selected = true;
        }

        private void UnSelectItem()
        {
            // Returns the buy button to the up state chosen during setup ("up1" or "up_free").
            _buyButton.StateMachine.SendEvent(new ParamEvent<string>(_upStateName));
            if (_buttonsState == GasStationItemState.GemsAndCoins)
            {
                _buttonStates.StateMachine.SendEvent(new ParamEvent<string>("twoBtn"));
            }
            _data.Selected = false;
        }

        /// <summary>
        /// Worked out from the model's prices and free count in GetButtonsState.
        /// </summary>
        private enum GasStationItemState
        {
            Free = 0,
            OnlyGems,
            OnlyCoins,
            GemsAndCoins,
        }
    }
}
