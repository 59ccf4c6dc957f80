/*
 * Runs the lobby shop screen: a horizontal carousel of four cars and a list of six boosters, both
 * stacked inside one vertical scroll node. Create stores the configs, picks the car, builds the
 * scene and may show onboarding overlay 8. UpdateModel rebuilds every car and booster model from
 * the profile and shop config, and it runs again on each ProfileChanged until DeinitializeControls
 * unsubscribes. Buy handlers charge gems or coins through the profile, change the profile only
 * when payment succeeds, and log a ShopEvent tagged with the per-session _shopId. The Done button
 * logs an empty ShopEvent if nothing was bought, then closes the screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pulse;
using Pulse.Components;
using Pulse.Events;
using Pulse.Graphics.Batching;
using Pulse.MVC;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Common.Lobby.Shop;
using BelviRen.Common.Lobby.Shop.Enums;
using BelviRen.Common.Portable.Play.Hud.GasStation;
using BelviRen.Common.Social.Analytics;
using BelviRen.Common.Social.Analytics.Events;
using BelviRen.Lobby.ScrolledShop;
using BelviRen.Lobby.Shop.Boosters;
using BelviRen.Lobby.Shop.Cars;
using BelviRen.Menu;
using BelviRen.Play.Configs;
using BelviRen.Social.Analytics;
using BelviRen.Social.Analytics.Events;
using BelviRen.Social.Services;

namespace BelviRen.Lobby.Shop
{
    public class ScrolledShopScreen : ShopScreenBase
    {
        /// <summary>
        /// Used as list capacities in UpdateModel. BoostersCount also sets the booster table height
        /// as one placeholder row height times six.
        /// </summary>
        private const int CarCount = 4;
        private const int BoostersCount = 6;

        /// <summary>
        /// Set by every successful car or booster purchase. DoneBtnClicked reads it to decide
        /// whether to log a "None" ShopEvent.
        /// </summary>
        private bool _anyPurchaseMade;
        /// <summary>
        /// Generated once per Create. Every ShopEvent of the session carries it, so purchases and
        /// the closing event can be matched up.
        /// </summary>
        private string _shopId;
        /// <summary>
        /// Index shared by VehiclesParams, _shopConfig.Vehicles, _playerConfig.Cars and PowerRate.
        /// UpdateModel builds models only for indices 0 to 3.
        /// </summary>
        private int _currentCar;
        /// <summary>
        /// Grows by one each time the car view factory runs, and is passed as the new view's id, so
        /// ids follow creation order starting at 0.
        /// </summary>
        private int _carIdsCounter;
        /// <summary>
        /// Width and height of the default parallel projection, truncated to int. All table widths
        /// and the global viewport height are derived from it.
        /// </summary>
        private Size _screenSize;
        /// <summary>
        /// These ids name the booster models. They are the switch keys in BoostersItemBuyClicked
        /// and, except "coins", the item names sent to analytics. DoubleCoinsId also marks the one
        /// gem-priced booster.
        /// </summary>
        private const string NitroId = "Nitro";
        private const string RepairKitId = "RepairKit";
        private const string DoubleCoinsId = "DoubleCoins";
        private const string MagnetId = "Magnet";
        private const string DoubleScoreId = "DoubleScore";
        private const string FirePowerId = "FirePower";
        private ShopConfig _shopConfig;
        private OnBoarding _onBoarding;
        private readonly IUserInfoHolder _userInfoHolder;
        private readonly IAnalyticsService _analyticsService;
        private ShopScrollNode _globalTableView;
        private CarouselScrollNode _carsTableView;
        private TableViewNode _boostersTableView;
        private CarsScrollModel _carsScrollModel;
        private BoostersScrollModel _boostersScrollModel;
        private Node _boostersScene;
        private Node _tableHolder;
        private Node _boosterHolder;
        private Node _shopScene;
        private Node _toplineHolder;
        private ButtonNode _doneBtn;
        private PlayerConfig _playerConfig;
        private CarPowersConfig _carPowersConfig;
        private AbstractScrollBarNode _scrollBarNode;
        private readonly Game _game;
        private readonly IGenericEventsFactory _eventsFactory;
        /// <summary>
        /// Overwritten at the end of every Update with the boosters table content height.
        /// </summary>
        private int _initialSize = 0;
        private Node _carsScene;

        /// <summary>
        /// Stores the services and caches the screen size. It tags the top panel with the Shop
        /// initiator, which DoneBtnClicked clears.
        /// </summary>
        public ScrolledShopScreen(MenuNodesFactory menuNodesFactory, IUserInfoHolder userInfoHolder, TopPanel topPanel, IAnalyticsService analyticsService, Game game, IGenericEventsFactory eventsFactory)
        {
            _analyticsService = analyticsService;
            _userInfoHolder = userInfoHolder;
            _menuNodesFactory = menuNodesFactory;
            _topPanel = topPanel;
            _game = game;
            _eventsFactory = eventsFactory;
            _screenSize = new Size((int)_game.RenderSupport.DefaultProjectionState.Description.ParallelProjection.Width, (int)_game.RenderSupport.DefaultProjectionState.Description.ParallelProjection.Height); 
            _topPanel.SetInitiator(GenericEvent.EventInitiator.Shop);
        }

        public override void Create(ShopConfig shopConfig, int currentVehicle, PlayerConfig playerConfig, CarPowersConfig carPowersConfig)
        {
            // The configs and _currentCar are assigned before the scene-building call below,
            // because UpdateModel and InitialiseCarsTable read them.
            _shopId = EventTokenGenerator.GenerateEventToken();
            _shopConfig = shopConfig;
            _carPowersConfig  = carPowersConfig;
            _playerConfig     = playerConfig;

            // A negative currentVehicle, such as -1, means no car was requested, so the profile's
            // SelectedVehicle is used instead.
            if (currentVehicle >= 0)
            {
                _currentCar = currentVehicle;
            }
            else
            {
                _currentCar = _userInfoHolder.Profile.SelectedVehicle;
            }

            Create(_menuNodesFactory, _topPanel);

            // Onboarding 8 is shown only when car 0 is current and its WeaponLevel is 0 or 1.
            // OnCarPurchase swaps it for onboarding 2 once the selected car's WeaponLevel exceeds
            // 1.
            if (_currentCar == 0)
            {
                var vehicle = _userInfoHolder.Profile.VehiclesParams[_currentCar];
                if (vehicle.WeaponLevel < 2)
                {
                    ShowOnBoarding(8);
                }
            }

            // Fills both tables now. The ProfileChanged subscription keeps them in step with later
            // profile edits, and DeinitializeControls removes it.
            UpdateModel();
            _userInfoHolder.ProfileChanged += ProfileChanged;
        }
            
        /// <summary>
        /// Sets the offset to content height minus the larger of viewport and booster-table height,
        /// scrolling to the bottom. Example: content 2000, viewport 900, boosters 1200 gives 800,
        /// so the whole 1200-high booster table fills the visible range 800 to 2000. With boosters
        /// 600 it gives 1100, the last viewport.
        /// </summary>
        public override void GoToBoosters()
        {
            _globalTableView.ContentOffset = new Vector2D(
                            0,
        _globalTableView.ContentSize.Height
                            - (_globalTableView.BoundingRect.Height > _boostersTableView.BoundingRect.Height
                                ? _globalTableView.BoundingRect.Height
                                : _boostersTableView.BoundingRect.Height));
        }

        protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
        {
            return menuNodesFactory.CreateShopNode();                        
        }

        protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
        {
            menuNodesFactory.DestroyShopNode(node);                        
        }

        /// <summary>
        /// Looks up the named layout nodes, then builds the tables. Cars and boosters must come
        /// before the global table, which wraps _carsScene and _boostersScene and sizes itself from
        /// both tables' heights in GetContentSize.
        /// </summary>
        protected override void InitializeControls(Node shopScene)
        {
            _shopScene     = shopScene;
            _tableHolder   = _shopScene.FindById<Node>("tableHolder");
            _boosterHolder = _shopScene.FindById<Node>("boosterHolder");
            _doneBtn       = _shopScene.FindById<ButtonNode>("doneBtn");
            _doneBtn.Clicked += DoneBtnClicked;
            _toplineHolder = _shopScene.FindById<Node>("topline");

            InitialiseCarsTable();
            InitialiseBoostersTable();
            InitialiseGlobalTable();
        }

        /// <summary>
        /// Logs a zero-amount ShopEvent with ShopCategory.None only when no purchase happened in
        /// this session. It then clears the top panel initiator set in the constructor and closes.
        /// </summary>
        private void DoneBtnClicked()
        {
            SoundsCommon.PlayButtonClick();

            if(!_anyPurchaseMade)
            {
                _analyticsService.TrackEvent(new ShopEvent(_userInfoHolder, _shopId, ShopCategory.None, "None", 0, Currency.None));
            }

            _topPanel.ClearInitiator();
            FireClose();
        }

        /// <summary>
        /// Undoes the ProfileChanged subscription from Create and tears down any onboarding overlay
        /// still shown.
        /// </summary>
        protected override void DeinitializeControls(Node node)
        {
            _userInfoHolder.ProfileChanged -= ProfileChanged;

            if (_onBoarding != null)
            {
                _onBoarding.Destroy();
                _onBoarding = null;
            }
        }

        private void ProfileChanged(bool animateGems, bool animateLives)
        {
            UpdateModel();
        }
          
        /// <summary>
        /// Shared tail of every successful booster purchase: marks the session as having a
        /// purchase, logs the event and fires an update.
        /// </summary>
        private void OnBoostersPurchase(string item, int amount, Currency currency)
        {
            _anyPurchaseMade = true;
            _analyticsService.TrackEvent(new ShopEvent(_userInfoHolder, _shopId, ShopCategory.Booster, item, amount, currency));
            FireUpdate();
        }

        /// <summary>
        /// Called by car item views and by BuyCarBtnClicked with "Car". The onboarding check reads
        /// the profile's SelectedVehicle, but the analytics VehicleType uses _currentCar.
        /// </summary>
        private void OnCarPurchase(string item, int amount, Currency currency) 
        {
            if (_onBoarding != null && _onBoarding.Id == 8)
            {
                var vehicle = _userInfoHolder.Profile.VehiclesParams[ _userInfoHolder.Profile.SelectedVehicle];
                if(vehicle.WeaponLevel > 1)
                {
                    _onBoarding.Destroy();
                    _onBoarding = null;
                    ShowOnBoarding(2);
                }
            }
            _anyPurchaseMade = true;
            _analyticsService.TrackEvent(new ShopEvent(_userInfoHolder, _shopId, ShopCategory.Car, item, amount, currency) { VehicleType = _currentCar });
            FireUpdate();
        }
                          
        /// <summary>
        /// The onboarding overlay is drawn after the base screen, so it is issued on top of it.
        /// </summary>
        public override void Draw(GameTime time, Batcher batcher)
        {
            base.Draw(time, batcher);

            if (_onBoarding != null)
            {
                _onBoarding.Draw(time, batcher);
            }
        }

        public override void Update(GameTime time)
        {
            base.Update(time);

            // Hides the vertical scroll bar while the car carousel is moving.
            if (_carsTableView.IsMoving)
            {
                _scrollBarNode.Visible = false;
            }

            // all stays true unless some car model is both opened and active. Cars scene touch
            // input is then turned off. Example: one car with its details opened and active makes
            // the carousel untouchable.
            var carModels = _carsScrollModel.Models;
            var all = true;

            foreach (var carModel in carModels)
            {
                if (carModel.IsOpened && carModel.IsActive)
                {                    
                    all = false;
                }
            }

            // While any booster model's animation is unfinished, the booster table is resized to
            // its full content. The global content size is recomputed and that item is scrolled
            // into view. DataModel is reassigned for every model.
            var boosterModels = _boostersScrollModel.Models;
            foreach (var boosterModel in boosterModels)
            {
                if (!boosterModel.AnimFinished)
                {
                    _boostersTableView.BoundingRect = _boostersTableView.ContentSize;
                    _boostersTableView.TouchableArea = _boostersTableView.BoundingRect;
                    _globalTableView.ContentSize = new Rectangle(GetContentSize());
                    ScrollToItem(boosterModel);
                }

                _boostersTableView.DataModel = _boostersScrollModel;
            }
            _initialSize = _boostersTableView.ContentSize.Height;

            _carsScene.IsTouchable = all;

            if (_onBoarding != null)
            {
                _onBoarding.Update(time);
            }
        }

        /// <summary>
        /// Pins the scroll bar while the view is pulled past either end. Top: offset -50 with a
        /// 120-high topline puts the bar at y 170. Bottom: content 2000, viewport 900, offset 1150
        /// exceeds 1100, so a 40-high bar goes to 2000 - 1150 - 40 = 810.
        /// </summary>
        private void OnScroll(Vector2D position)
        {
            if (_globalTableView.ContentOffset.Y < 0)
            {
                _scrollBarNode.TransformModel.Position = new Vector2D(
                                                                            _scrollBarNode.TransformModel.Position.X,
                                                                            -_globalTableView.ContentOffset.Y +
                                                                            _toplineHolder.BoundingRect.Height);
            }

            if (_globalTableView.ContentOffset.Y > _globalTableView.ContentSize.Height - _globalTableView.BoundingRect.Height)
            {
                var finalPosition = _globalTableView.ContentSize.Height - _globalTableView.ContentOffset.Y - _scrollBarNode.BoundingRect.Height;
                _scrollBarNode.TransformModel.Position = new Vector2D(
                    _scrollBarNode.TransformModel.Position.X,
                    finalPosition);
            }
        }

        /// <summary>
        /// Content height is cars table height plus booster table height plus the tableHolder and
        /// doneBtn Y positions. Example: 500 + 1200 + 150 + 80 = 1930, with the screen width.
        /// </summary>
        private Size GetContentSize()
        {
            var contentSize = new Size(_screenSize.Width, _carsTableView.BoundingRect.Height + _boostersTableView.BoundingRect.Height
                                                         + (int)_tableHolder.TransformModel.Position.Y
                                                         + (int)_doneBtn.TransformModel.Position.Y);
            return contentSize;
        }

        /// <summary>
        /// edge is the bottom of the viewport, measured from the tableHolder position. If the item
        /// starts below it, the view moves down by the difference; Move takes the negated offset.
        /// The second check clamps to the largest valid offset, content height minus viewport
        /// height.
        /// </summary>
        private void ScrollToItem(BaseShopItemModel model)
        {
            var edge = _tableHolder.TransformModel.Position.Y + _globalTableView.BoundingRect.Height;
            if (model.StartOffset.Y > edge)
            {
                var finalPos = _globalTableView.ContentOffset + new Vector2D(0, model.StartOffset.Y - edge);
                _globalTableView.ScrollBehaviour.Move(new Vector2D(0, -finalPos.Y), 0, 0, 0);
            }

            if (_globalTableView.ContentOffset.Y > _globalTableView.ContentSize.Height - _globalTableView.BoundingRect.Height)
            {
                _globalTableView.ScrollBehaviour.Move(new Vector2D(0, (float)-(_globalTableView.ContentSize.Height - _globalTableView.BoundingRect.Height)), 0, 0, 0);
            }
        }

        /// <summary>
        /// A touch the onboarding overlay filters is accepted, but it is still passed to the base
        /// screen afterwards.
        /// </summary>
        public override void SendEvent(AbstractTouchEvent e)
        {
            if(_onBoarding != null && _onBoarding.FilterEvent(e.Touch))
            {
                e.Accept();
            }

            base.SendEvent(e);
        }

        /// <summary>
        /// Creates the overlay through the nodes factory with the given id. Draw, Update and
        /// SendEvent forward to it while _onBoarding is non-null.
        /// </summary>
        private void ShowOnBoarding(int id)
        {
            _onBoarding = new OnBoarding();
            _onBoarding.Create(_menuNodesFactory, id);
        }

        private void InitialiseGlobalTable()
        {
            // Viewport height is screen height minus tableHolder Y plus doneBtn Y. Example: 1136 -
            // 150 + (-80) = 906.
            var contentSize = GetContentSize();
            var globalTableSize = new Size(_screenSize.Width, (int)(_screenSize.Height  - _tableHolder.TransformModel.Position.Y + _doneBtn.TransformModel.Position.Y));

            // The touch area starts half a screen width left of x 0 and spans the full screen. The
            // scroll node is one DrawOrder step below tableHolder.
            _globalTableView = new ShopScrollNode(_game, contentSize)
            {
                BoundingRect = new Rectangle(0, 0, _screenSize.Width, globalTableSize.Height),
                TouchableArea = new Rectangle((int)(_screenSize.Width * -0.5), 0, _screenSize.Width, _screenSize.Height),
                ScrollBehaviour = new ShopScrollBehavior(_game) { Resistance = 66.0f},
                DrawOrder = _tableHolder.DrawOrder - 1
            };
            _globalTableView.Scroll += OnScroll;

            // Both table scenes get the same DrawOrder and are placed at their layout holders'
            // positions, so they sit where the layout put those holders inside the scroll content.
            _boostersScene.DrawOrder = _tableHolder.DrawOrder - 1;
            _carsScene.DrawOrder = _tableHolder.DrawOrder - 1;
            _carsScene.TransformModel.Position = _tableHolder.TransformModel.Position;
            _boostersScene.TransformModel.Position = _boosterHolder.TransformModel.Position;
            var scrollViewHolder = _shopScene.FindById<Node>("scrollholder");
            // The scroll bar is created for the shop scene and attached to "scrollholder". That
            // holder is sized to the viewport, and the bar is linked as the global view's vertical
            // bar.
            _scrollBarNode = _menuNodesFactory.CreateScrollBarNode(_shopScene);
            _scrollBarNode.Style = ScrollBarStyle.DependsContent;
            scrollViewHolder.AddChild(_scrollBarNode);

            scrollViewHolder.BoundingRect = new Rectangle(globalTableSize);
            _globalTableView.VerticalBar = _scrollBarNode;

            // Cars are added before boosters, matching the vertical stacking used by
            // GetContentSize.
            _globalTableView.AddContent(_carsScene);
            _globalTableView.AddContent(_boostersScene);

            _shopScene.AddChild(_globalTableView);
        }

        private void InitialiseCarsTable()
        {
            // free is the horizontal screen space outside tableHolder. Example: screen 640, holder
            // 560 gives free 80. The touch area then starts at x -40 and is 559 + 80 wide, so
            // swipes register almost edge to edge.
            var free = _screenSize.Width - _tableHolder.BoundingRect.Width;

            _carsScene = _menuNodesFactory.CreateCarNodeHolder();
            var placeHolder = _carsScene.FindById<Node>("placeholder");
            
            _carsTableView = new CarouselScrollNode(_game, new Size(_tableHolder.BoundingRect.Width, _tableHolder.BoundingRect.Height))
            {
                ScrollBehaviour = new CarouselScrollBehavior(_shopScene.Game),
                BoundingRect = new Rectangle(0, 0, _tableHolder.BoundingRect.Width - 1, _tableHolder.BoundingRect.Height - 1),
            };

            _carsTableView.TouchableArea = new Rectangle((int) (free*-0.5), 0, _carsTableView.BoundingRect.Width + free, _tableHolder.BoundingRect.Height);
            _carsScene.TouchableArea = _carsTableView.TouchableArea;
            placeHolder.AddChild(_carsTableView);

            // Each created view gets the current _carIdsCounter as its car id and is wired to this
            // screen's purchase, details, select and buy handlers. Its node is owned by the shop
            // scene.
            Func<CarShopItemView> factory = () =>
            {
                var instance = _menuNodesFactory.CreateShopCarItemNode();
                var view = new CarShopItemView(instance, _tableHolder.TransformModel.Position, _menuNodesFactory, _userInfoHolder, _shopConfig, _carIdsCounter);
        
                view.OnCarPurchase = OnCarPurchase;
                view.OnDetailsFailed = DetailsFailed;
                view.OnDetailsOpened = DetailsOpened;
                view.SelectBtnClicked += SelectCarBtnClicked;
                view.BuyCarBtnClicked += BuyCarBtnClicked;
                _shopScene.AddOwnerhip(instance);
                _carIdsCounter += 1;
                return view;
            };

            _carsTableView.Binding = new CarsScrollBinding(new StaticItemViewCreator<CarShopItemView>(factory));

            // The model must exist before UpdateModel, whose null checks otherwise skip the cars
            // table. The boosters part is skipped here because the boosters model is not built
            // yet. The carousel then scrolls to _currentCar.
            _carsScrollModel = new CarsScrollModel();
            UpdateModel();
            
            _carsTableView.ScrollToItem(_currentCar);

        }

        private void InitialiseBoostersTable()
        {
            // The booster table is shifted left by half the free space and is one screen wide. It
            // is placeholder row height times BoostersCount tall. Example: 100-high rows give 600.
            var free = _screenSize.Width - _tableHolder.BoundingRect.Width;
            _boostersScene = _menuNodesFactory.CreateBoostersNodeHolder();
            var placeHolder = _boostersScene.FindById<Node>("boosterHolder");
            var template = _boostersScene.FindByType<TileNode>().First();

            _boostersTableView = new TableViewNode(_shopScene.Game)
            {
                BoundingRect = new Rectangle((int)(free * -0.5), 0, _screenSize.Width, placeHolder.BoundingRect.Height * BoostersCount),
            };

            // The boosters scene keeps its existing touch-area Y but covers the full screen width
            // and height. The table itself does not take touches.
            _boostersScene.TouchableArea = new Rectangle((int)(free*-0.5), _boostersScene.TouchableArea.Y, _screenSize.Width, _screenSize.Height);
            _boostersTableView.IsTouchable = false;
            placeHolder.AddChild(_boostersTableView);

            // Booster views report details events without a car id, so their analytics text is
            // "Item: " plus the id.
            Func<BoosterItemView> factory = () =>
            {
                var instance = _menuNodesFactory.CreateBoosterNode();
                var view = new BoosterItemView(instance);
                view.BuyClicked += BoostersItemBuyClicked;
                view.DetailsFailed += id => DetailsFailed(id);
                view.DetailsOpened += id => DetailsOpened(id);
                _shopScene.AddOwnerhip(instance);
                return view;
     
            };

            // The model starts empty here. The next UpdateModel call fills it, once both the model
            // and the table exist.
            _boostersTableView.Binding = new BoostersScrollBinding(new StaticItemViewCreator<BoosterItemView>(factory));
            _boostersScrollModel = new BoostersScrollModel();
            _boostersTableView.DataModel = _boostersScrollModel;
        }

        /// <summary>
        /// Logs a successful ClickOnDetails event. DetailsFailed logs the same event with Failed as
        /// its value.
        /// </summary>
        private void DetailsOpened(string itemId, int? carId = null)
        {
            _analyticsService.TrackEvent(_eventsFactory.CreatePredefined(GenericEvent.EventName.ClickOnDetails)
                                                       .AddEventValue(GenericEvent.EventValue.Succeeded)
                                                       .AddEventInitiator(GenericEvent.EventInitiator.DetailsButton)
                                                       .AddAdditionalParams(FormatAdditionalDetails(itemId, carId)));
        }

        private void DetailsFailed(string itemId, int? carId = null)
        {
            _analyticsService.TrackEvent(_eventsFactory.CreatePredefined(GenericEvent.EventName.ClickOnDetails)
                                                       .AddEventValue(GenericEvent.EventValue.Failed)
                                                       .AddEventInitiator(GenericEvent.EventInitiator.DetailsButton)
                                                       .AddAdditionalParams(FormatAdditionalDetails(itemId, carId)));
        }

        /// <summary>
        /// Without a car id it returns "Item: " + itemId. With car id 2 it returns "Car number: 2;
        /// Item: " + itemId.
        /// </summary>
        private string FormatAdditionalDetails(string itemId, int? carId = null)
        {
            if (!carId.HasValue)
                return "Item: " + itemId;
            return "Car number: " + carId + "; Item: " + itemId;
        }

        /// <summary>
        /// Updates both _currentCar and the profile selection, then rebuilds the models so the
        /// Selected flag moves to the new car. A failure is logged with the exception message and
        /// rethrown.
        /// </summary>
        private void SelectCarBtnClicked(object sender, EventArgs e)
        {
            SoundsCommon.PlayButtonClick();
            var item = sender as CarShopItemView;
            if (item != null)
            {
                try
                {
                    _currentCar = item.CarId;
                    _userInfoHolder.Profile.SelectedVehicle = _currentCar;
                    FireUpdate();
                    UpdateModel();
                    _analyticsService.TrackEvent(_eventsFactory.CreatePredefined(GenericEvent.EventName.SelectCar)
                                                               .AddEventValue(GenericEvent.EventValue.Succeeded)
                                                               .AddEventInitiator(GenericEvent.EventInitiator.SelectButton)
                                                               .AddAdditionalParams(_currentCar.ToString()));
                }
                catch (Exception ex)
                {
                    _analyticsService.TrackEvent(_eventsFactory.CreatePredefined(GenericEvent.EventName.SelectCar)
                                                               .AddEventValue(GenericEvent.EventValue.Failed)
                                                               .AddAdditionalParams(ex.Message));
                    throw;
                }
            }
        }

        /// <summary>
        /// Price comes from the shop config for the view's CarId. The car is marked purchased and
        /// reported only when PayGems reports success.
        /// </summary>
        private void BuyCarBtnClicked(object sender, EventArgs e)
        {
            var item = sender as CarShopItemView;
            if (item != null)
            {
                var price = _shopConfig.Vehicles[item.CarId].Price;
                if (_userInfoHolder.Profile.PayGems(price))
                {
                    _userInfoHolder.Profile.VehiclesParams[item.CarId].Purchased = true;
                    OnCarPurchase("Car", _shopConfig.Vehicles[item.CarId].Price, Currency.Gems);
                }
            }
        }

        /// <summary>
        /// Routes the view's booster id to its upgrade method. An id outside the six constants does
        /// nothing.
        /// </summary>
        private void BoostersItemBuyClicked(object sender, string id)
        {
            var itemView = sender as BoosterItemView;
            if (itemView != null)
            {
                switch (id)
                {
                    case NitroId:
                        UpNitro(itemView);
                        break;
                    case MagnetId:
                        UpMagnet(itemView);
                        break;
                    case FirePowerId:
                        UpFirePower(itemView);
                        break;
                    case DoubleScoreId:
                        UpDoubleScore(itemView);
                        break;
                    case RepairKitId:
                        UpRepairKit(itemView);
                        break;
                    case DoubleCoinsId:
                        UpCoins(itemView);
                        break;
                }
            }
        }

        /// <summary>
        /// Builds four car models for indices 0 to 3 and six booster models in a fixed order. The
        /// null checks let this run before the tables exist; the data is just not pushed to them.
        /// </summary>
        private void UpdateModel()
        {
            //items count 4
            var cars = new List<CarShopModel>(CarCount);
            var carModel = new CarShopModel();
            FillCarShopModel(carModel, 0);
            cars.Add(carModel);

            var minigun = new CarShopModel();
            FillCarShopModel(minigun, 1);
            cars.Add(minigun);

            var pursuit = new CarShopModel();
            FillCarShopModel(pursuit, 2);
            cars.Add(pursuit);

            var dustbin = new CarShopModel();
            FillCarShopModel(dustbin, 3);
            cars.Add(dustbin);

            if (_carsScrollModel != null && _carsTableView != null)
            {
                _carsScrollModel.SetData(cars);
                _carsTableView.DataModel = _carsScrollModel;
            }


            var boosters = new List<BoosterItemModel>(BoostersCount);
            var profile = _userInfoHolder.Profile;

            var boosterModel = new BoosterItemModel(NitroId);
            // Five boosters take per-level price arrays from the shop config. Double coins uses
            // the single-price overload.
            FillModelBoosters(boosterModel, profile.NitroLevel, _shopConfig.Nitro);
            boosters.Add(boosterModel);

            var magnet = new BoosterItemModel(MagnetId);
            FillModelBoosters(magnet, profile.MagnetLevel, _shopConfig.Magnet);
            boosters.Add(magnet);

            var firePower = new BoosterItemModel(FirePowerId);
            FillModelBoosters(firePower, profile.FirePowerLevel, _shopConfig.FirePower);
            boosters.Add(firePower);

            var doubleScore = new BoosterItemModel(DoubleScoreId);
            FillModelBoosters(doubleScore, profile.DoubleScoreLevel, _shopConfig.DoubleScore);
            boosters.Add(doubleScore);

            var repairKit = new BoosterItemModel(RepairKitId);
            FillModelBoosters(repairKit, profile.RepairKitLevel, _shopConfig.RepairKit);
            boosters.Add(repairKit);

            var doubleCoins = new BoosterItemModel(DoubleCoinsId);
            FillModelBoosters(doubleCoins, profile.CoinsLevel, _shopConfig.DoubleCoins);
            boosters.Add(doubleCoins);

            if (_boostersScrollModel != null && _boostersTableView != null)
            {
                _boostersScrollModel.SetData(boosters);
                _boostersTableView.DataModel = _boostersScrollModel;
            }
        }

        /// <summary>
        /// Costs one gem price. It sets CoinsLevel to the fixed value 2 instead of incrementing it,
        /// and reports the item as "coins".
        /// </summary>
        private void UpCoins(BoosterItemView item)
        {
            var price = _shopConfig.DoubleCoins;
            SoundsCommon.PlayButtonClick();

            if (_userInfoHolder.Profile.PayGems(price))
            {
                _userInfoHolder.Profile.CoinsLevel = 2;
                OnBoostersPurchase("coins", price, Currency.Gems);
            }

        }

        /// <summary>
        /// Levels are 1-based: level 1 pays prices[0]. Example: three prices and level 2 pays
        /// prices[1] and moves to level 3. Level 4 fails the guard, so nothing is charged.
        /// </summary>
        private void UpRepairKit(BoosterItemView item)
        {
            if (_userInfoHolder.Profile.RepairKitLevel <= _shopConfig.RepairKit.Length)
            {
                SoundsCommon.PlayButtonClick();
                var price = _shopConfig.RepairKit[_userInfoHolder.Profile.RepairKitLevel - 1];

                if (_userInfoHolder.Profile.PayCoins(price))
                {
                    _userInfoHolder.Profile.RepairKitLevel += 1;
                    OnBoostersPurchase(RepairKitId, price, Currency.Coins);                    
                }
            }
        }

        /// <summary>
        /// Same pattern as UpRepairKit: pay the coin price for the current level, then raise the
        /// level by one.
        /// </summary>
        private void UpDoubleScore(BoosterItemView item)
        {
            if (_userInfoHolder.Profile.DoubleScoreLevel <= _shopConfig.DoubleScore.Length)
            {
                SoundsCommon.PlayButtonClick();
                var price = _shopConfig.DoubleScore[_userInfoHolder.Profile.DoubleScoreLevel - 1];

                if (_userInfoHolder.Profile.PayCoins(price))
                {
                    _userInfoHolder.Profile.DoubleScoreLevel += 1;
                    OnBoostersPurchase(DoubleScoreId, price, Currency.Coins);                    
                }
            }
        }

        /// <summary>
        /// Same 1-based coin pricing as the other upgrades, applied to FirePowerLevel.
        /// </summary>
        private void UpFirePower(BoosterItemView item)
        {
            if (_userInfoHolder.Profile.FirePowerLevel <= _shopConfig.FirePower.Length)
            {
                SoundsCommon.PlayButtonClick();
                var price = _shopConfig.FirePower[_userInfoHolder.Profile.FirePowerLevel - 1];

                if (_userInfoHolder.Profile.PayCoins(price))
                {
                    _userInfoHolder.Profile.FirePowerLevel += 1;
                    OnBoostersPurchase(FirePowerId, price, Currency.Coins);                    
                }
            }
        }

        /// <summary>
        /// Same 1-based coin pricing as the other upgrades, applied to MagnetLevel.
        /// </summary>
        private void UpMagnet(BoosterItemView item)
        {
            if (_userInfoHolder.Profile.MagnetLevel <= _shopConfig.Magnet.Length)
            {
                SoundsCommon.PlayButtonClick();
                var price = _shopConfig.Magnet[_userInfoHolder.Profile.MagnetLevel - 1];

                if (_userInfoHolder.Profile.PayCoins(price))
                {
                    _userInfoHolder.Profile.MagnetLevel += 1;
                    OnBoostersPurchase(MagnetId, price, Currency.Coins);                    
                }
            }
        }

        /// <summary>
        /// Same 1-based coin pricing as the other upgrades, applied to NitroLevel.
        /// </summary>
        private void UpNitro(BoosterItemView item)
        {
            if (_userInfoHolder.Profile.NitroLevel <= _shopConfig.Nitro.Length)
            {
                SoundsCommon.PlayButtonClick();
                var price = _shopConfig.Nitro[_userInfoHolder.Profile.NitroLevel - 1];

                if (_userInfoHolder.Profile.PayCoins(price))
                {
                    _userInfoHolder.Profile.NitroLevel += 1;
                    OnBoostersPurchase(NitroId, price, Currency.Coins);                    
                }
            }
        }

        private void FillModelBoosters(BoosterItemModel model, int level, int price)
        {
            // Repeats one price nine times, so a single-priced booster shows a progress maximum of
            // 10.
            var array = new int[9];
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = price;
            }
            FillModelBoosters(model, level, array);
        }

        /// <summary>
        /// ProgressMaxValue is prices.Length + 1, because levels start at 1. Example: four prices
        /// and level 2 shows price prices[1] with progress 2/5. Level 5 disables buying at 5/5.
        /// </summary>
        private void FillModelBoosters(BoosterItemModel model, int level, int[] prices)
        {
            model.Dimond = model.Id == DoubleCoinsId;
            model.ProgressValue = level;
            model.ProgressMaxValue = prices.Length + 1;
           

            if (level - 1 < prices.Length)
            {
                model.Price = prices[level - 1].ToString();
            }
            else
            {
                model.BuyDisable = true;
            }
        }

        /// <summary>
        /// Locked when the profile level is below the car's required level. Car 3 gets ExtraMagnet
        /// and car 2 gets ExtraSpeed. Power0 and Power1 hold current and maximum power as text, and
        /// MaxPower is the literal "maxPower".
        /// </summary>
        private void FillCarShopModel(CarShopModel model, int cadId)
        {
            model.Purshased =   _userInfoHolder.Profile.VehiclesParams[cadId].Purchased;
            model.Locked =      _userInfoHolder.Profile.Level < _shopConfig.Vehicles[cadId].Level;
            model.RequiresLevel = _shopConfig.Vehicles[cadId].Level;

            model.ShieldLevel = _userInfoHolder.Profile.VehiclesParams[cadId].ShieldLevel;
            model.WeaponLevel = _userInfoHolder.Profile.VehiclesParams[cadId].WeaponLevel;
            model.SideGunsLevel = _userInfoHolder.Profile.VehiclesParams[cadId].SideGunsLevel;
            model.MachineGunLevel = _userInfoHolder.Profile.VehiclesParams[cadId].MachineGunLevel;
            model.ExtraMagnet =   cadId == 3;
            model.ExtraSpeed =    cadId == 2;
            model.Power0 =        GetCurrentPower(model, cadId).ToString();
            model.Power1 =        GetMaxPower(cadId).ToString();
            model.MaxPower =      "maxPower";
            model.Selected = cadId == _userInfoHolder.Profile.SelectedVehicle;
        }

        /// <summary>
        /// Power is the weighted average of ten stats plus the car's PowerRate, times Multiplier.
        /// Upgrade stats use purchased level - 1 + initial level. Side guns and machine gun count
        /// only when their level is above 0. Example: weighted sum 20, total weight 10, rate 0.5,
        /// multiplier 100 gives 250.
        /// </summary>
        private float GetCurrentPower(CarShopModel model, int carId)
        {
            float currentPower = 0;

            float totalWeight = _carPowersConfig.Weight.ShieldLevel +
                                    _carPowersConfig.Weight.WeaponLevel +
                                    _carPowersConfig.Weight.SideGunsLevel +
                                    _carPowersConfig.Weight.MachineGunlLevel +
                                    _carPowersConfig.Weight.KillScoreMultiplier +
                                    _carPowersConfig.Weight.InitialSpeed +
                                    _carPowersConfig.Weight.MaxSpeed +
                                    _carPowersConfig.Weight.AccelerationDistanceMultiplier +
                                    _carPowersConfig.Weight.AccelerationMultiplier +
                                    _carPowersConfig.Weight.MagnetRadiusMultiplier;


            currentPower += (model.ShieldLevel - 1 + _playerConfig.Cars[carId].ShieldInitialLevel)* _carPowersConfig.Weight.ShieldLevel;
            currentPower += (model.WeaponLevel - 1 + _playerConfig.Cars[carId].WeaponInitialLevel) * _carPowersConfig.Weight.WeaponLevel;
            if (model.SideGunsLevel > 0)
            {
                currentPower += (model.SideGunsLevel -1 + _playerConfig.Cars[carId].SideGunsInitialLevel) * _carPowersConfig.Weight.SideGunsLevel;
            }
            if (model.MachineGunLevel > 0)
            {
                currentPower += (model.MachineGunLevel -1+ _playerConfig.Cars[carId].MachineGunInitialLevel) * _carPowersConfig.Weight.MachineGunlLevel;
            }
            currentPower += _playerConfig.Cars[carId].KillScoreMultiplier * _carPowersConfig.Weight.KillScoreMultiplier;
            currentPower += _playerConfig.Cars[carId].InitialSpeed * _carPowersConfig.Weight.InitialSpeed;
            currentPower += _playerConfig.Cars[carId].NitroMaxSpeed * _carPowersConfig.Weight.MaxSpeed;
            currentPower += _playerConfig.Cars[carId].AccelerationDistanceMultiplier * _carPowersConfig.Weight.AccelerationDistanceMultiplier;
            currentPower += _playerConfig.Cars[carId].AccelerationMultiplier * _carPowersConfig.Weight.AccelerationMultiplier;
            currentPower += _playerConfig.Cars[carId].MagnetRadiusMultiplier * _carPowersConfig.Weight.MagnetRadiusMultiplier;

            currentPower = (currentPower/totalWeight + _carPowersConfig.PowerRate[carId])* _carPowersConfig.Multiplier;

            return currentPower;
        }

        /// <summary>
        /// Same formula as GetCurrentPower, but each upgrade stat uses its config upgrade count
        /// plus initial level, as if every upgrade were bought. Side guns and machine gun always
        /// count.
        /// </summary>
        private float GetMaxPower(int carId)
        {
            float maxPower = 0;

            float totalWeight = _carPowersConfig.Weight.ShieldLevel +
                                    _carPowersConfig.Weight.WeaponLevel +
                                    _carPowersConfig.Weight.SideGunsLevel +
                                    _carPowersConfig.Weight.MachineGunlLevel +
                                    _carPowersConfig.Weight.KillScoreMultiplier +
                                    _carPowersConfig.Weight.InitialSpeed +
                                    _carPowersConfig.Weight.MaxSpeed+
                                    _carPowersConfig.Weight.AccelerationDistanceMultiplier +
                                    _carPowersConfig.Weight.AccelerationMultiplier +
                                    _carPowersConfig.Weight.MagnetRadiusMultiplier;

            
            maxPower += (_shopConfig.Vehicles[carId].Shield.Length   + _playerConfig.Cars[carId].ShieldInitialLevel) * _carPowersConfig.Weight.ShieldLevel;
            maxPower += (_shopConfig.Vehicles[carId].Weapon.Length   + _playerConfig.Cars[carId].WeaponInitialLevel) * _carPowersConfig.Weight.WeaponLevel;
            maxPower += (_shopConfig.Vehicles[carId].SideGuns.Upgrades.Length + _playerConfig.Cars[carId].SideGunsInitialLevel) * _carPowersConfig.Weight.SideGunsLevel;
            maxPower += (_shopConfig.Vehicles[carId].MachineGun.Upgrades.Length + _playerConfig.Cars[carId].MachineGunInitialLevel) * _carPowersConfig.Weight.MachineGunlLevel;
            maxPower += _playerConfig.Cars[carId].KillScoreMultiplier * _carPowersConfig.Weight.KillScoreMultiplier;
            maxPower += _playerConfig.Cars[carId].InitialSpeed * _carPowersConfig.Weight.InitialSpeed;
            maxPower += _playerConfig.Cars[carId].NitroMaxSpeed * _carPowersConfig.Weight.MaxSpeed;
            maxPower += _playerConfig.Cars[carId].AccelerationDistanceMultiplier * _carPowersConfig.Weight.AccelerationDistanceMultiplier;
            maxPower += _playerConfig.Cars[carId].AccelerationMultiplier * _carPowersConfig.Weight.AccelerationMultiplier;
            maxPower += _playerConfig.Cars[carId].MagnetRadiusMultiplier * _carPowersConfig.Weight.MagnetRadiusMultiplier;

            maxPower = (maxPower/ totalWeight + _carPowersConfig.PowerRate[carId])* _carPowersConfig.Multiplier;

            return maxPower;
        }
    }
}
