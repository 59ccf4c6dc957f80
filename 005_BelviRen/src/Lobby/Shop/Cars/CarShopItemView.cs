/*
 * Shows one car in the lobby shop, with its name, price, lock or purchased state and a small car
 * scene, and beside it a table of four upgrade rows: shield, weapon, side guns and machine gun.
 * The constructor looks up child nodes of the shopShields template, builds the upgrade table and
 * subscribes OnUpdate to the frame pulse. SetData must be called to supply the CarShopModel before
 * the view reflects a car. A buy click in a row goes to ShieldsItemBuyClicked, which charges the
 * profile and raises a level, then calls UpdateModel to rebuild all four row models from the
 * profile and shop config.
 */
namespace BelviRen.Lobby.Shop.Cars
{
    using System;
    using System.Collections.Generic;
    
    using Common.MVC;
    using Common.Lobby.Shop;
    using Pulse.Events;
    using Pulse.MVC;
    using Pulse;
    using Pulse.Scene;
    using Menu;
    using Shields;
    using Utils;
    using Social.Services;
    using Common.Portable.Play.Hud.GasStation;
    using Common;
    using static Common.Profile;

    public class CarShopItemView : Node, IScrollItem<IconModelBase>
    {
        /// <summary>
        /// Raised with this view as sender when the select button is clicked.
        /// </summary>
        public event EventHandler SelectBtnClicked;

        /// <summary>
        /// Raised with this view as sender when the buy button inside the lock node is clicked.
        /// </summary>
        public event EventHandler BuyCarBtnClicked;

        private readonly int _carId;

        /// <summary>
        /// Holds this view as its only element, so Views returns the item itself.
        /// </summary>
        private readonly Node[] _views = new Node[1];

        public int CarId
        {
            get { return _carId; }
        }

        /// <summary>
        /// Number of upgrade rows built by UpdateModel, and the multiplier for the table height.
        /// </summary>
        private const int ShieldsCount = 4;

        /// <summary>
        /// Horizontal spacing added to the template width in ItemSize.
        /// </summary>
        private const int Distance = 10;

        /// <summary>
        /// These ids name the upgrade rows in UpdateModel and are matched again in
        /// ShieldsItemBuyClicked, so a changed value must stay the same in both places. WeaponId is
        /// also the event sent to the car scene when the machine gun is owned.
        /// </summary>
        public const string SidegunsId = "sideguns";

        public const string WeaponId = "weapon";

        public const string ShieldId = "shield";

        public const string MashinegunId = "mashinegun";

        /// <summary>
        /// Called after a successful payment with the upgrade name, the amount paid and the
        /// currency used.
        /// </summary>
        public Action<string, int, Common.Lobby.Shop.Enums.Currency> OnCarPurchase;

        /// <summary>
        /// Forwarded from each shield row together with this car's id.
        /// </summary>
        public Action<string, int?> OnDetailsFailed;

        public Action<string, int?> OnDetailsOpened;

        private TableViewNode _shieldsTableView;
        private ShieldsScrollModel _shieldsScrollModel;
        private CarShopModel _model;

        private readonly MenuNodesFactory _menuNodesFactory;
        private readonly Node _shopShields;
        private readonly Node _lockNode;
        private readonly Node _carScene;

        private readonly Node _cars;
        private readonly Node _shieldHolder;
        private readonly Node _checkExtraMagnet;
        private readonly Node _checkExtraSpeed;
        private readonly Node _carsNode;
        private readonly Node _smallCarHolder;
        private readonly Node _carLock;
        private readonly Node _carName;
        private readonly Node _marketText;

        private readonly TextRendererNode _priceNode;
        private readonly TextRendererNode _power0;
        private readonly TextRendererNode _power1;
        private readonly TextRendererNode _reqiresLevel;
        private readonly ButtonNode _selectButton;
        private readonly ButtonNode _buyCarButton;

        private readonly IUserInfoHolder _userInfoHolder;
        private readonly ShopConfig _shopConfig;

        private Vector2D _activePosition;

        private AbstractScrollBarNode _scrollShields;

        /// <summary>
        /// The lookups must come before InitialiseShieldsTable, which uses _shieldHolder and the
        /// factory. _carScene is created first because UpdateModel, called during table setup,
        /// sends armor and weapon states to it.
        /// </summary>
        public CarShopItemView(Node shopShields, Vector2D activePosition, MenuNodesFactory menuNodesFactory, IUserInfoHolder userInfoHolder, ShopConfig shopConfig, int carId)
            : base(shopShields.Game, shopShields.ContentManager)
        {
            _carId = carId;
            _shopShields = shopShields;
            _menuNodesFactory = menuNodesFactory;
            _userInfoHolder = userInfoHolder;
            _shopConfig = shopConfig;

            _activePosition = activePosition;

            _cars = _shopShields.FindById("cars");
            // Puts the cars node into its "select" state before any SetData call.
            _cars.StateMachine.SendEvent(new ParamEvent<string>("select"));
            _shieldHolder = _shopShields.FindById("shieldHolder");
            _lockNode = _shopShields.FindById<Node>("lock");
            _carLock = _cars.FindById<Node>("carLock");
            _carsNode = _shopShields.FindById<Node>("cars");
            _selectButton = _shopShields.FindById<ButtonNode>("selectBtn");
            _checkExtraMagnet = _shopShields.FindById<Node>("check0");
            _checkExtraSpeed = _shopShields.FindById<Node>("check1");
            _smallCarHolder = _shopShields.FindById<Node>("smallCarHolder");
            _buyCarButton = _lockNode.FindById<ButtonNode>("byBtn");
            _priceNode = _lockNode.FindById<TextRendererNode>("price");
            _carName = _cars.FindById<Node>("carName");
            _power0 = _shopShields.FindById<TextRendererNode>("power0");
            _power1 = _shopShields.FindById<TextRendererNode>("power1");
            _reqiresLevel = _lockNode.FindById<TextRendererNode>("Level");
            _marketText = _shopShields.FindById<Node>("marketText");

            // One car scene per item; SetData moves it between _carLock and _smallCarHolder.
            _carScene = _menuNodesFactory.CreateCarNode(_carId);

            InitialiseShieldsTable(_shopShields);

            // The button handlers re-raise the clicks as this view's events, so listeners get the
            // item (and its CarId) as sender.
            _buyCarButton.Clicked += () =>
            {
                if (this.BuyCarBtnClicked != null)
                {
                    this.BuyCarBtnClicked(this, new EventArgs());
                }
            };

            _selectButton.Clicked += () =>
            {
                if (this.SelectBtnClicked != null)
                {
                    this.SelectBtnClicked(this, new EventArgs());
                }
            };

            _views[0] = this;
            // Adds the shopShields template as this node's child, making it the visible content of
            // the item.
            AddChild(_shopShields);

            // Subscribes OnUpdate, which runs every frame to track open detail panels and scroll
            // the table.
            shopShields.FramePulse.FramePulsate += OnUpdate;
        }

        public IReadOnlyList<Node> Views
        {
            get
            {
                return _views;
            }
        }

        /// <summary>
        /// Inputs that are not a CarShopModel are ignored. For a purchased car the select button
        /// shows "selected" or "up" and the scene goes into the small holder. Otherwise the lock
        /// node shows "lock" or "unlock", market text is set, and the scene goes under the car
        /// lock.
        /// </summary>
        public void SetData(IconModelBase model)
        {
            var carModel = model as CarShopModel;
            if (carModel != null)
            {
                _model = carModel;
                _carName.StateMachine.SendEvent(new ParamEvent<string>(string.Format("car{0}", _carId)));
                _priceNode.EditedLine.Text = _shopConfig.Vehicles[_carId].Price.ToString();

                // The scene is removed from both holders before one of them gets it back, so a
                // repeat SetData with a changed purchase state moves the scene rather than leaving
                // it in the old holder.
                _carLock.RemoveChild(_carScene);
                _smallCarHolder.RemoveChild(_carScene);
                
                if (_model.Purshased)
                {
                    _carsNode.StateMachine.SendEvent(new ParamEvent<string>("purchased"));
                    if (_model.Selected)
                    {
                        _selectButton.StateMachine.SendEvent(new ParamEvent<string>("selected"));
                    }
                    else
                    {
                        _selectButton.StateMachine.SendEvent(new ParamEvent<string>("up"));
                    }
                    _smallCarHolder.AddChild(_carScene);
                }
                else
                {
                    _carsNode.StateMachine.SendEvent(new ParamEvent<string>("unpurchased"));
                    if (_model.Locked)
                    {
                        _lockNode.StateMachine.SendEvent(new ParamEvent<string>("lock"));
                    }
                    else
                    {
                        _lockNode.StateMachine.SendEvent(new ParamEvent<string>("unlock"));
                    }
                    _marketText.StateMachine.SendEvent(new ParamEvent<string>(string.Format("car{0}", _carId)));
                    _carLock.AddChild(_carScene);
                }

                _reqiresLevel.EditedLine.Text = _model.RequiresLevel.ToString();
                SetCheckBoxes(_model);

                _power0.EditedLine.Text = _model.Power0;
                _power1.EditedLine.Text = _model.Power1;

                // Marks the model active only when this item sits at the zero position, so only
                // the item at the origin counts as active.
                var vec = Vector2D.Zero;
                if (vec.Equals(TransformModel.Position))
                {
                    _model.IsActive = true;
                }
                else
                {
                    _model.IsActive = false;
                }
            }
        }

        /// <summary>
        /// Each check node gets "yes" or "no" from the matching model flag.
        /// </summary>
        private void SetCheckBoxes(CarShopModel model)
        {
            if (model.ExtraMagnet)
                _checkExtraMagnet.StateMachine.SendEvent(new ParamEvent<string>("yes"));
            else
                _checkExtraMagnet.StateMachine.SendEvent(new ParamEvent<string>("no"));

            if (model.ExtraSpeed)
                _checkExtraSpeed.StateMachine.SendEvent(new ParamEvent<string>("yes"));
            else
                _checkExtraSpeed.StateMachine.SendEvent(new ParamEvent<string>("no"));
        }

        /// <summary>
        /// Width includes Distance, so items are spaced apart: a template 300 wide gives an item
        /// width of 310. Height is the template height unchanged.
        /// </summary>
        public Size ItemSize
        {
            get
            {
                return new Size()
                {
                    Width = _shopShields.BoundingRect.Size.Width + Distance,
                    Height = _shopShields.BoundingRect.Size.Height
                };
            }
        }

        /// <summary>
        /// The table is as wide as _shieldHolder and four times its height: with a holder 100 high
        /// the table is 400 high, and its touch area matches. The row creator builds a
        /// ShieldItemView per row. It wires buy clicks to ShieldsItemBuyClicked, forwards detail
        /// events with this car's id, and hands the row node's ownership to _shopShields.
        /// </summary>
        private void InitialiseShieldsTable(Node holder)
        {
            _shieldsTableView = new TableViewNode(holder.Game);

            _shieldHolder.AddChild(_shieldsTableView);

            _shieldsTableView.BoundingRect = new Rectangle(0, 0, _shieldHolder.BoundingRect.Width, _shieldHolder.BoundingRect.Height * ShieldsCount);
            _shieldsTableView.TouchableArea = _shieldsTableView.BoundingRect;


            Func<ShieldItemView> func = () =>
            {
                var shield = _menuNodesFactory.CreateShieldNode();
                var item = new ShieldItemView(shield, _carId);
                item.BuyClicked += ShieldsItemBuyClicked;
                item.DetailsFailed += (string id) => { OnDetailsFailed(id, _carId); };
                item.DetailsOpened += (string id) => { OnDetailsOpened(id, _carId); };
                _shopShields.AddOwnerhip<Node>(shield);
                return item;
            };
            _shieldsTableView.Binding = new ShieldsScrollBinding(new StaticItemViewCreator<ShieldItemView>(func));

            var mask = _shopShields.FindById<MaskModelNode>("scaling_mask");
            var scrollholder = _shopShields.FindById<Node>("scrollholder");
            // The scroll bar takes the mask's effect so it is clipped like the content. Its holder
            // gets the table's rectangle, and the bar becomes the table's vertical bar.
            _scrollShields = _menuNodesFactory.CreateScrollBarNode(_shopShields);
            _scrollShields.Effect = mask.Effect;
            _scrollShields.Style = ScrollBarStyle.DependsContent;
            scrollholder.AddChild(_scrollShields);

            scrollholder.BoundingRect = _shieldsTableView.BoundingRect;
            _shieldsTableView.VerticalBar = _scrollShields;

            // Must exist before UpdateModel, which fills it and assigns it to the table.
            _shieldsScrollModel = new ShieldsScrollModel();

            UpdateModel();

            // The "scrol_png" node is removed and disposed once the created scroll bar is in
            // place.
            var scroll = _shopShields.FindById<Node>("scrol_png");
            scroll.Parent.RemoveChild(scroll, ComponentRemoveMode.Dispose);
        }

        /// <summary>
        /// Runs only while ShieldLevel minus one is below 9. The price is read at ShieldLevel minus
        /// one, so level 2 charges Shield[1]. Only when PayCoins returns true is the level raised,
        /// the car scene's armor state updated and the purchase reported in coins.
        /// </summary>
        private void UpgradeShield(ShieldItemView item)
        {
            var vehicle = _userInfoHolder.Profile.VehiclesParams[_carId];

            if (vehicle.ShieldLevel - 1 < 9)
            {
                SoundsCommon.PlayButtonClick();

                int price = _shopConfig.Vehicles[_carId].Shield[vehicle.ShieldLevel - 1];

                if (_userInfoHolder.Profile.PayCoins(price))
                {
                    vehicle.ShieldLevel++;
                    UpdateShield(vehicle.ShieldLevel);
                    OnCarPurchase("Shield", price, Common.Lobby.Shop.Enums.Currency.Coins);
                }
            }
        }

        /// <summary>
        /// At level 0 the first purchase is charged in gems at MachineGun.Price. From level 1 on,
        /// each step costs coins from Upgrades[level - 1], so level 1 pays Upgrades[0]. On payment
        /// the level rises, the car scene gets the weapon state and the purchase is reported with
        /// the matching currency.
        /// </summary>
        private void UpgradeMachineGun(ShieldItemView item)
        {
            var vehicle = _userInfoHolder.Profile.VehiclesParams[_carId];
            var config = _shopConfig.Vehicles[_carId];
            if (vehicle.MachineGunLevel - 1 < 9)
            {
                SoundsCommon.PlayButtonClick();
                bool paied;
                if (vehicle.MachineGunLevel == 0)
                {
                    paied = _userInfoHolder.Profile.PayGems(config.MachineGun.Price);
                    if (paied)
                    {
                        vehicle.MachineGunLevel++;
                        UpdateMachineGun(vehicle.MachineGunLevel);
                        OnCarPurchase("MachineGun", config.MachineGun.Price, Common.Lobby.Shop.Enums.Currency.Gems);
                    }
                }
                else
                {
                    int price = config.MachineGun.Upgrades[vehicle.MachineGunLevel - 1];
                    paied = _userInfoHolder.Profile.PayCoins(price);
                    if (paied)
                    {
                        vehicle.MachineGunLevel++;
                        UpdateMachineGun(vehicle.MachineGunLevel);
                        OnCarPurchase("MachineGun", price, Common.Lobby.Shop.Enums.Currency.Coins);
                    }
                }          
            }
        }

        /// <summary>
        /// Same coin flow as UpgradeShield, priced from config.Weapon[WeaponLevel - 1]. No scene
        /// state is sent here; UpdateModel, run by the caller, refreshes the scene.
        /// </summary>
        private void UpgradeWeapon(ShieldItemView item)
        {
            var vehicle = _userInfoHolder.Profile.VehiclesParams[_carId];
            var config = _shopConfig.Vehicles[_carId];
            if (vehicle.WeaponLevel - 1 < 9)
            {
                SoundsCommon.PlayButtonClick();

                int price = config.Weapon[vehicle.WeaponLevel - 1];

                if (_userInfoHolder.Profile.PayCoins(price))
                {
                    vehicle.WeaponLevel++;
                    OnCarPurchase("Weapon", price, Common.Lobby.Shop.Enums.Currency.Coins);
                }
            }
        }

        /// <summary>
        /// Same gem-then-coins flow as UpgradeMachineGun, using the SideGuns config. The car scene
        /// is not changed for side guns.
        /// </summary>
        private void UpgradeSideGun(ShieldItemView item)
        {
            var vehicle = _userInfoHolder.Profile.VehiclesParams[_carId];
            var config = _shopConfig.Vehicles[_carId];
            if (vehicle.SideGunsLevel - 1 < 9)
            {
                SoundsCommon.PlayButtonClick();
                bool paied = false;
                if (vehicle.SideGunsLevel == 0)
                {
                    paied = _userInfoHolder.Profile.PayGems(config.SideGuns.Price);
                    if (paied)
                    {
                        vehicle.SideGunsLevel++;
                        OnCarPurchase("SideGuns", config.SideGuns.Price, Common.Lobby.Shop.Enums.Currency.Gems);
                    }
                }
                else
                {
                    int price = config.SideGuns.Upgrades[vehicle.SideGunsLevel - 1];
                    paied = _userInfoHolder.Profile.PayCoins(price);
                    if (paied)
                    {
                        vehicle.SideGunsLevel++;
                        OnCarPurchase("SideGuns", price, Common.Lobby.Shop.Enums.Currency.Coins);
                    }
                }
            }
        }

        /// <summary>
        /// The armor state is zero-based: level 3 sends "armor_2".
        /// </summary>
        private void UpdateShield(int level)
        {
            string state = string.Format("armor_{0}", level - 1);
            if (_carScene != null)
            {
                _carScene.StateMachine.SendEvent(new ParamEvent<string>(state));
            }
        }

        /// <summary>
        /// Sends the weapon state only once the machine gun is owned, at a level above 0.
        /// </summary>
        private void UpdateMachineGun(int level)
        {
            if (level > 0 && _carScene != null)
            {
                _carScene.StateMachine.SendEvent(new ParamEvent<string>(WeaponId));
            }
        }

        /// <summary>
        /// The string argument is the row id set in UpdateModel. A sender that is not a
        /// ShieldItemView is ignored entirely. An unknown id skips the upgrade but still rebuilds
        /// the rows.
        /// </summary>
        private void ShieldsItemBuyClicked(object sender, string e)
        {
            var item = sender as ShieldItemView;

            if (item != null)
            {
                switch (e)
                {
                    case ShieldId:
                        {
                            UpgradeShield(item);
                            break;
                        }
                    case WeaponId:
                        {
                            UpgradeWeapon(item);
                            break;
                        }
                    case SidegunsId:
                        {
                            UpgradeSideGun(item);
                            break;
                        }
                    case MashinegunId:
                        {
                            UpgradeMachineGun(item);
                            break;
                        }
                }

                // Rebuilds all rows, so prices, progress and buy states reflect the new levels and
                // any failed payment.
                UpdateModel();
            }
        }

        /// <summary>
        /// For an owned item, the next price is Upgrades[level - 1] while that index exists. With
        /// three upgrades, level 3 shows Upgrades[2] and level 4 shows no price and disables
        /// buying. At level 0 the base price is shown comma-separated and flagged as a gem price.
        /// Progress runs up to the upgrade count plus one for the base purchase, here 4.
        /// </summary>
        private void FillMachineGunAndSideGunsModel(ShieldItemModel model, int level, ShopConfig.Vehicle.Upgrade prices)
        {
            if (level > 0)
            {
                model.Dimond = false;
                if (level - 1 < prices.Upgrades.Length)
                {
                    model.Price = prices.Upgrades[level - 1].ToString();
                    model.BuyDisable = false;
                }
                else
                {
                    model.Price = string.Empty;
                    model.BuyDisable = true;
                }
            }
            else
            {
                model.Dimond = level == 0;
                model.Price = prices.Price.ToCommaSeparatedString();
                model.BuyDisable = false;
            }
            model.ProgressValue = level;
            model.ProgressMaxValue = prices.Upgrades.Length + 1;
        }

        /// <summary>
        /// Here level is used directly as the next price's one-based position. With five upgrades,
        /// level 5 shows upgrades[4] and level 6 disables buying. Progress max is 6.
        /// </summary>
        private void FillShieldAndWeponModel(ShieldItemModel model, int level, int[] upgrades)
        {
            model.Dimond = false;

            if (level <= upgrades.Length)
            {
                model.Price = upgrades[level - 1].ToString();
                model.BuyDisable = false;
            }
            else
            {
                model.Price = string.Empty;
                model.BuyDisable = true;
            }

            model.ProgressValue = level;
            model.ProgressMaxValue = upgrades.Length + 1;
        }

        /// <summary>
        /// Builds the four row models in the fixed order shield, weapon, side guns, machine gun,
        /// from the profile's levels and the car's shop config. It also syncs the car scene's armor
        /// and weapon states. Reassigning DataModel makes the table pick up the new data.
        /// </summary>
        private void UpdateModel()
        {
            var models = new List<ShieldItemModel>(ShieldsCount);

            VehicleParams vehicleParams = _userInfoHolder.Profile.VehiclesParams[_carId];
            var vehicles = _shopConfig.Vehicles[_carId];

            var shieldModel = new ShieldItemModel(ShieldId, "Shield", _carId);
            FillShieldAndWeponModel(shieldModel, vehicleParams.ShieldLevel, vehicles.Shield);
            models.Add(shieldModel);

            var weaponModel = new ShieldItemModel(WeaponId, "Weapon", _carId);
            FillShieldAndWeponModel(weaponModel, vehicleParams.WeaponLevel, vehicles.Weapon);
            models.Add(weaponModel);

            var sideGunModel = new ShieldItemModel(SidegunsId, "Side Guns", _carId);
            FillMachineGunAndSideGunsModel(sideGunModel, vehicleParams.SideGunsLevel, vehicles.SideGuns);
            models.Add(sideGunModel);

            var bulletModel = new ShieldItemModel(MashinegunId, "Machine Gun", _carId);
            FillMachineGunAndSideGunsModel(bulletModel, vehicleParams.MachineGunLevel, vehicles.MachineGun);
            models.Add(bulletModel);

            UpdateShield(vehicleParams.ShieldLevel);
            UpdateMachineGun(vehicleParams.MachineGunLevel);

            _shieldsScrollModel.SetData(models);
            _shieldsTableView.DataModel = _shieldsScrollModel;
        }

        /// <summary>
        /// Each frame, sets the car model's IsOpened to whether any row is opened. Every row whose
        /// animation has not finished is scrolled into view.
        /// </summary>
        private void OnUpdate(float dt)
        {
            var models = _shieldsScrollModel.Models;
            bool opened = false;
            foreach (var model in models)
            {
                if (model.IsOpened)
                {
                    opened = true;
                }
                if (model.AnimFinished == false)
                {
                    ScrollToItem(model);
                }
                _shieldsTableView.DataModel = _shieldsScrollModel;
            }
            _model.IsOpened = opened;
        }

        /// <summary>
        /// The top edge is the table's world Y plus its height. If the row starts beyond it, the
        /// content offset grows by the overshoot and is passed to Move negated. The second check
        /// clamps to the last full page: content 800 high in a 400-high table caps the offset at
        /// 400.
        /// </summary>
        private void ScrollToItem(BaseShopItemModel model)
        {           
            float top = _shieldsTableView.TransformModel.WorldPosition.Y + _shieldsTableView.BoundingRect.Height;
            if (model.StartOffset.Y > top)
            {            
                var offset = _shieldsTableView.ContentOffset + new Vector2D(0, model.StartOffset.Y - top);
                _shieldsTableView.ScrollBehaviour.Move(new Vector2D(0, -offset.Y), 0, 0, 0);
            }
            if (_shieldsTableView.ContentOffset.Y > _shieldsTableView.ContentSize.Height - _shieldsTableView.BoundingRect.Height)
            {
                _shieldsTableView.ScrollBehaviour.Move(new Vector2D(0, -(_shieldsTableView.ContentSize.Height-_shieldsTableView.BoundingRect.Height)), 0, 0, 0);
            }
        }
    }
}
