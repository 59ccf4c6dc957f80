/*
 * Builds one vehicle card in the lobby shop. The car is unlocked for gems once the given level
 * reaches the car's required level, and it then sells four upgrade tracks whose levels are kept in
 * the vehicle params from the profile. Create must run first, because it finds every node, wires
 * the click handlers and draws the current state through ApplyParams. Weapon and shield use
 * coin-only tables, while the machine gun and side guns are first bought for gems and then
 * upgraded for coins. Tapping a track opens its panel and hides the other three, and SendEvent
 * collapses them again after a touch outside the upgrade buttons.
 */
using System;
using System.Collections.Generic;
using Pulse;
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Utils;

namespace BelviRen.Lobby.Shop
{
    internal class ShopCar : IShopItem
    {
        /// <summary>
        /// The four track panels in Upgrade enum order, so ShowUpgrade can index this array by
        /// casting the enum.
        /// </summary>
        private readonly ButtonNode[] _items = new ButtonNode[4];

        /// <summary>
        /// Shared event objects, reused for every panel open, hide and collapse and for the
        /// onboarding animation.
        /// </summary>
        private readonly ParamEvent<string> UpParamEvent = new ParamEvent<string>("up");
        private readonly ParamEvent<string> OpenParamEvent = new ParamEvent<string>("open");
        private readonly ParamEvent<string> HideParamEvent = new ParamEvent<string>("hide");
        private readonly ParamEvent<string> AnimateParamEvent = new ParamEvent<string>("anim1");

        public event Action<string, int, Currency> OnPurchase = (param0, param1, param2) => { };

        /// <summary>
        /// Event names for the price icon: the diamond state marks a gem price, the coins state a
        /// coin price.
        /// </summary>
        const string Diamonds = "diamond";
        const string Coins = "coins";

        private Node _node;

        private ButtonNode _weapon;
        private ButtonNode _gun;
        private ButtonNode _shield;
        private ButtonNode _side;
        private BelviRen.Common.Profile.VehicleParams _params;

        private List<ProgressBarNode> _sideWeaponUpgrade, _weaponUpgrade, _machineGunUpgrade, _shieldUpgrade;
        private ButtonNode _upgradeShield, _upgradeWeapon, _upgradeMachineGun, _upgradeSideWeapon;
        private ShopConfig.Vehicle _prices;
        /// <summary>
        /// Level passed to Create; ApplyParams compares it with the car's required level to choose
        /// between the buy and lock states.
        /// </summary>
        private int _level;
        private ButtonNode _buyBtn;
        private BelviRen.Common.Profile _profile;
        private bool _locked;
        /// <summary>
        /// Upgrade buy buttons that SendEvent hit-tests, so taps on them do not collapse the open
        /// panel.
        /// </summary>
        private readonly List<ButtonNode> _upgradeButtonItemsList = new List<ButtonNode>();

        /// <summary>
        /// Set when a panel is opened, and cleared once SendEvent collapses the panels.
        /// </summary>
        private bool _resetFlag;
        /// <summary>
        /// Set by ShowOnboarding; the next weapon upgrade click restarts that button's state
        /// machine and clears the flag.
        /// </summary>
        private bool _isOnboarding;
        public Node Node { get { return _node; } }
        public bool IsLocked { get { return _locked; } }
        public bool ResetFlag { get { return _resetFlag; } }

        public void Create(Node node, int level, BelviRen.Common.Profile.VehicleParams carParams,
            ShopConfig.Vehicle prices, BelviRen.Common.Profile profile)
        {
            _node = node;
            _level = level;
            _params = carParams;
            _prices = prices;
            _profile = profile;

            _buyBtn = _node.FindById<ButtonNode>("unlockBtn");

            _buyBtn.Clicked += OnBuy;
            var text = _buyBtn.FindById<TextRendererNode>("price");
            text.EditedLine.Text = prices.Price.ToString();

            _weapon = node.FindById<ButtonNode>("weaponBtn");
            _gun = node.FindById<ButtonNode>("gunBtn");
            _shield = node.FindById<ButtonNode>("shieldBtn");
            _side = node.FindById<ButtonNode>("sideBtn");
            _sideWeaponUpgrade = _side.FindAllById<ProgressBarNode>("side_update");
            _weaponUpgrade = _weapon.FindAllById<ProgressBarNode>("weapon_update");
            _machineGunUpgrade = _gun.FindAllById<ProgressBarNode>("gun_update");
            _shieldUpgrade = _shield.FindAllById<ProgressBarNode>("side_update");

            _upgradeShield = _shield.FindById<ButtonNode>("buyShieldBtn");
            _upgradeWeapon = _weapon.FindById<ButtonNode>("buyWeaponBtn");
            _upgradeMachineGun = _gun.FindById<ButtonNode>("buyGunBtn");
            _upgradeSideWeapon = _side.FindById<ButtonNode>("buySideBtn");
            _upgradeButtonItemsList.Add(_upgradeShield);
            _upgradeButtonItemsList.Add(_upgradeWeapon);
            _upgradeButtonItemsList.Add(_upgradeMachineGun);
            _upgradeButtonItemsList.Add(_upgradeSideWeapon);

            _upgradeShield.Clicked += UpgradeShield;
            _upgradeWeapon.Clicked += UpgradeWeapon;
            _upgradeMachineGun.Clicked += UpgradeMachineGun;
            _upgradeSideWeapon.Clicked += UpgradeSideGun;

            _items[0] = _weapon;
            _items[1] = _gun;
            _items[2] = _shield;
            _items[3] = _side;

            // Each button is copied into a loop-local variable so every closure opens its own
            // panel; capturing i instead would read 4 after the loop and index past the array.
            for (int i = 0; i < 4; i++)
            {
                var b = _items[i];
                b.Clicked += () => { Open(b); };
            }

            ApplyParams(_params);
        }

        /// <summary>
        /// Unlocks the car for gems. On success Purchased is set on the params, and ApplyParams
        /// switches the card to its unlocked state and draws all four tracks.
        /// </summary>
        private void OnBuy()
        {
            SoundsCommon.PlayButtonClick();
            if (_profile.PayGems(_prices.Price))
            {
                _params.Purchased = true;
                ApplyParams(_params);
                OnPurchase("Car", _prices.Price, Currency.Gems);
            }
        }

        /// <summary>
        /// Clicks are ignored once ShieldLevel reaches 10, because 10 - 1 &lt; 9 fails. Below that,
        /// the next price is Shield[level - 1]. After payment the level rises, the row is redrawn
        /// with the new level minus one, and the armor event updates the card's look.
        /// </summary>
        private void UpgradeShield()
        {
            if (_params.ShieldLevel - 1 < 9)
            {
                SoundsCommon.PlayButtonClick();
                var price = _prices.Shield[_params.ShieldLevel - 1];
                if (_profile.PayCoins(price))
                {
                    _params.ShieldLevel++;
                    SetLevel(_upgradeShield, _shieldUpgrade, _params.ShieldLevel - 1, _params.ShieldLevel - 1,
                        _prices.Shield);
                    UpdateShield(_params.ShieldLevel);
                    OnPurchase("Shield", price, Currency.Coins);
                }
            }
        }

        /// <summary>
        /// Level 0 means the gun is not owned: the first click pays the gem price and sets level 1,
        /// and later clicks pay Upgrades[level - 1] in coins. Either way, the row is redrawn
        /// through the Upgrade overload of SetLevel and the card gets the weapon event.
        /// </summary>
        private void UpgradeMachineGun()
        {
            if (_params.MachineGunLevel - 1 < 9)
            {
                SoundsCommon.PlayButtonClick();
                if (_params.MachineGunLevel == 0)
                {
                    var result = _profile.PayGems(_prices.MachineGun.Price);
                    if (result)
                    {
                        _params.MachineGunLevel++;
                        SetLevel(_upgradeMachineGun, _machineGunUpgrade, _params.MachineGunLevel,
                            _prices.MachineGun);
                        UpdateMachineGun(_params.MachineGunLevel);
                        OnPurchase("MachineGun", _prices.MachineGun.Price, Currency.Gems);
                    }
                }
                else
                {
                    var price = _prices.MachineGun.Upgrades[_params.MachineGunLevel - 1];
                    var result = _profile.PayCoins(price);
                    if (result)
                    {
                        _params.MachineGunLevel++;
                        SetLevel(_upgradeMachineGun, _machineGunUpgrade, _params.MachineGunLevel,
                            _prices.MachineGun);
                        UpdateMachineGun(_params.MachineGunLevel);
                        OnPurchase("MachineGun", price, Currency.Coins);
                    }
                }
            }
        }

        private void UpgradeWeapon()
        {
            // The onboarding state is cleared before the level check, so it ends even when the
            // weapon is already maxed.
            if (_isOnboarding)
            {
                _upgradeWeapon.StateMachine.Restart();
                _isOnboarding = false;
            }
            if (_params.WeaponLevel - 1 < 9)
            {
                SoundsCommon.PlayButtonClick();
                var price = _prices.Weapon[_params.WeaponLevel - 1];
                if (_profile.PayCoins(price))
                {
                    _params.WeaponLevel++;
                    SetLevel(_upgradeWeapon, _weaponUpgrade, _params.WeaponLevel - 1, _params.WeaponLevel - 1,
                        _prices.Weapon);
                    OnPurchase("Weapon", price, Currency.Coins);
                }
            }
        }

        /// <summary>
        /// Same two-stage flow as the machine gun: gems take level 0 to 1, then coins from
        /// Upgrades[level - 1]. Unlike the gun, the card's look is not changed.
        /// </summary>
        private void UpgradeSideGun()
        {
            if (_params.SideGunsLevel - 1 < 9)
            {
                SoundsCommon.PlayButtonClick();
                var result = false;
                if (_params.SideGunsLevel == 0)
                {
                    result = _profile.PayGems(_prices.SideGuns.Price);
                    if (result)
                    {
                        _params.SideGunsLevel++;
                        SetLevel(_upgradeSideWeapon, _sideWeaponUpgrade, _params.SideGunsLevel,
                            _prices.SideGuns);
                        OnPurchase("SideGuns", _prices.SideGuns.Price, Currency.Gems);
                    }
                }
                else
                {
                    var price = _prices.SideGuns.Upgrades[_params.SideGunsLevel - 1];
                    result = _profile.PayCoins(price);
                    if (result)
                    {
                        _params.SideGunsLevel++;
                        SetLevel(_upgradeSideWeapon, _sideWeaponUpgrade, _params.SideGunsLevel,
                            _prices.SideGuns);
                        OnPurchase("SideGuns", price, Currency.Coins);
                    }
                }
            }
        }

        /// <summary>
        /// Draws a track that is bought with gems and then upgraded with coins. At level 0 the icon
        /// shows diamonds and the label shows the gem price. Above 0 it hands over to the table
        /// overload with index level - 1 into Upgrades, so level 3 shows Upgrades[2].
        /// </summary>
        private void SetLevel(ButtonNode button, List<ProgressBarNode> progress, int current, ShopConfig.Vehicle.Upgrade prices)
        {
            var diamondCoin = button.FindById<Node>("diamondCoin");
            diamondCoin.StateMachine.SendEvent(new ParamEvent<string>(current == 0 ? Diamonds : Coins));

            if (current > 0)
            {
                SetLevel(button, progress, current, current - 1, prices.Upgrades);
            }
            else
            {
                var price = button.FindById<TextRendererNode>("price");
                price.EditedLine.Text = prices.Price.ToCommaSeparatedString();
            }
        }

        /// <summary>
        /// Maps the level to an armor event: level 1 sends armor_0, level 3 sends armor_2.
        /// </summary>
        private void UpdateShield(int level)
        {
            var ev = string.Format("armor_{0}", level - 1);
            _node.StateMachine.SendEvent(new ParamEvent<string>(ev));
        }

        /// <summary>
        /// Sends the weapon event only once the gun is owned, so level 0 leaves the card unchanged.
        /// </summary>
        private void UpdateMachineGun(int level)
        {
            if (level > 0)
            {
                _node.StateMachine.SendEvent(new ParamEvent<string>("weapon"));
            }
        }

        /// <summary>
        /// Draws a coin-priced row. The label shows prices[index], or the last price plus dis1 on
        /// the button when index is past the table. Each progress bar gets 0, the level and
        /// prices.Length + level - index. A weapon at level 3 with 9 prices is passed level 2 and
        /// index 2, giving 0, 2, 9. A gun at level 3 with 9 upgrades is passed level 3 and index 2,
        /// giving 0, 3, 10: one extra step for the gem purchase.
        /// </summary>
        private void SetLevel(ButtonNode button, List<ProgressBarNode> progress, int level, int index, int[] prices)
        {
            var diamondCoin = button.FindById<Node>("diamondCoin");
            diamondCoin.StateMachine.SendEvent(new ParamEvent<string>(Coins));

            var price = button.FindById<TextRendererNode>("price");
            if (index < prices.Length)
            {
                price.EditedLine.Text = prices[index].ToString();
            }
            else
            {
                price.EditedLine.Text = prices[prices.Length - 1].ToString();
                button.StateMachine.SendEvent(new ParamEvent<string>("dis1"));
            }

            for (int i = 0; i < progress.Count; i++)
            {
                progress[i].Numeric.SetValues(0, level, prices.Length + level - index);
            }
        }

        private void ApplyParams(BelviRen.Common.Profile.VehicleParams carParams)
        {
            // Reset first, so IsLocked turns false once the car is bought. A bought car is
            // unlocked and all four tracks are drawn. Otherwise the card shows buy when _level
            // meets the required level, or lock with the required level in its label.
            _locked = false;
            if (carParams.Purchased)
            {
                _node.StateMachine.SendEvent(new ParamEvent<string>("unlock"));
                SetLevel(_upgradeSideWeapon, _sideWeaponUpgrade, carParams.SideGunsLevel,
                    _prices.SideGuns);
                SetLevel(_upgradeMachineGun, _machineGunUpgrade, carParams.MachineGunLevel,
                    _prices.MachineGun);

                SetLevel(_upgradeWeapon, _weaponUpgrade, carParams.WeaponLevel - 1,
                    carParams.WeaponLevel - 1,
                    _prices.Weapon);
                SetLevel(_upgradeShield, _shieldUpgrade, carParams.ShieldLevel - 1,
                    carParams.ShieldLevel - 1,
                    _prices.Shield);
                UpdateShield(_params.ShieldLevel);
                UpdateMachineGun(_params.MachineGunLevel);
            }
            else
            {
                if (_level >= _prices.Level)
                {
                    _node.StateMachine.SendEvent(new ParamEvent<string>("buy"));
                }
                else
                {
                    _node.StateMachine.SendEvent(new ParamEvent<string>("lock"));
                    var txt = _node.FindById<TextRendererNode>("level");
                    txt.EditedLine.Text = _prices.Level.ToString();
                    _locked = true;
                }
            }
        }

        /// <summary>
        /// Converts the touch into each upgrade button's local space by subtracting its world
        /// position, then tests its touchable area. If a panel is open and the touch missed every
        /// upgrade button, all panels get the up event and the flag clears; a tap on an upgrade
        /// button keeps the panel open.
        /// </summary>
        public void SendEvent(AbstractTouchEvent touchEvent)
        {
            var upgradePressed = false;
            foreach (var item in _upgradeButtonItemsList)
            {
                var localPosition = new Vector2D(touchEvent.Touch.Location.X, touchEvent.Touch.Location.Y) -
                                    item.TransformModel.WorldPosition;
                if (item.TouchableArea.Contains(new Point((int) localPosition.X, (int) localPosition.Y)))
                {
                    upgradePressed = true;
                    break;
                }
            }

            if (_resetFlag && !upgradePressed)
            {
                foreach (var item in _items)
                {
                    item.StateMachine.SendEvent(UpParamEvent);
                }

                _resetFlag = false;
            }
        }

        /// <summary>
        /// Records an open panel for SendEvent, opens the given node and hides the other three.
        /// </summary>
        private void Open(Node node)
        {
            _resetFlag = true;
            node.StateMachine.SendEvent(OpenParamEvent);
            for (int i = 0; i < 4; i++)
            {
                var n = _items[i];
                if (n != node)
                {
                    n.StateMachine.SendEvent(HideParamEvent);
                }
            }
        }

        /// <summary>
        /// Clears the hit-test list before the card node is disposed.
        /// </summary>
        public void Destroy()
        {
            _upgradeButtonItemsList.Clear();
            _node.Dispose();
        }

        /// <summary>
        /// Count is not a valid argument: cast to an int it is 4, past the end of _items.
        /// </summary>
        public void ShowUpgrade(Upgrade upgrade)
        {
            Open(_items[(int) upgrade]);
        }

        /// <summary>
        /// Opens the weapon panel and plays anim1 on its buy button; the flag set here lets
        /// UpgradeWeapon end that state on the next click.
        /// </summary>
        public void ShowOnboarding()
        {
            _isOnboarding = true;
            ShowUpgrade(Upgrade.Weapon);
            _upgradeWeapon.StateMachine.SendEvent(AnimateParamEvent);
        }

        /// <summary>
        /// Values follow the _items order filled in Create: weapon, gun, shield, side.
        /// </summary>
        public enum Upgrade
        {
            Weapon = 0,
            Gun,
            Shield,
            SideWeapon,
            Count
        }
    }
}
