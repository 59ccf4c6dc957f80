/*
 * Drives one vehicle card in the lobby shop. Create binds the card's buttons from a node tree, and
 * ApplyParams then shows the locked, buyable or owned state from the profile's VehicleParams at
 * this vehicle's index. A click on one of the four item buttons opens its details panel and hides
 * the others. A click on an upgrade button charges gems or coins through the profile, raises the
 * stored level, refreshes price labels and progress bars through the two SetLevel overloads, and
 * raises OnPurchase. SendEvent collapses open panels when a touch lands outside every upgrade
 * button, and Create must run before any other member.
 */
using System;
using System.Collections.Generic;
using Pulse;
using Pulse.Components;
using Pulse.Content;
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Common.Lobby.Shop.Enums;
using static BelviRen.Common.Profile;
using BelviRen.Social.Services;
using BelviRen.Utils;

namespace BelviRen.Lobby.Shop
{
  class ShopCar : IShopItem
  {
    private Node _node;

    /// <summary>
    /// Indexed by the Upgrade enum values, with Count as the size, so it holds one button per
    /// upgrade kind.
    /// </summary>
    private readonly ButtonNode[] _items = new ButtonNode[(int) Upgrade.Count];

    private ButtonNode _weapon;

    private ButtonNode _gun;
    private ButtonNode _shield;
    private ButtonNode _side;
    private IUserInfoHolder _userInfoHolder;

    List<ProgressBarNode> _sideWeaponUpgrade;
    List<ProgressBarNode> _weaponUpgrade;
    List<ProgressBarNode> _machineGunUpgrade;
    List<ProgressBarNode> _shieldUpgrade;

    private ButtonNode _upgradeShield;
    private ButtonNode _upgradeWeapon;
    private ButtonNode _upgradeMachineGun;
    private ButtonNode _upgradeSideWeapon;

    private ShopConfig.Vehicle _prices;
    private ButtonNode _buyBtn;
    private bool _locked;
    private bool _resetFlag;
    private int _index;

    private const string Diamonds = "diamond";
    private const string Coins = "coins";
    /// <summary>
    /// Event instances cached here are reused on every send instead of building a new ParamEvent
    /// each time.
    /// </summary>
    private readonly ParamEvent<string> UpParamEvent = new ParamEvent<string>("up");
    private readonly ParamEvent<string> OpenParamEvent = new ParamEvent<string>("open");
    private readonly ParamEvent<string> HideParamEvent = new ParamEvent<string>("hide");
    private readonly ParamEvent<string> AnimateParamEvent = new ParamEvent<string>("anim1");


    /// <summary>
    /// The four upgrade buttons that SendEvent hit-tests; a touch inside any of them keeps an open
    /// panel open.
    /// </summary>
    private readonly List<ButtonNode> _upgradeButtonItemsList = new List<ButtonNode>();
    private bool _isOnboarding;

    public event Action<string, int, global::BelviRen.Common.Lobby.Shop.Enums.Currency> OnPurchase = delegate { };
    public event Action<string> OnDetailsOpen = delegate { };

    public Node Node
    {
      get { return _node; }
    }

    public bool IsLocked
    {
      get { return _locked; }
    }

    public bool ResetFlag
    {
      get { return _resetFlag; }
    }

    /// <summary>
    /// Read from the profile on every access, so writes such as Purchased or a level increment go
    /// straight into the profile's entry for this vehicle.
    /// </summary>
    private VehicleParams Params
    {
      get { return _userInfoHolder.Profile.VehiclesParams[_index]; }
    }

    public event Action<string> OnDetailsFailed = delegate { };

    /// <summary>
    /// Looks up child nodes by id, wires click handlers, fills the unlock price label and applies
    /// the stored params last, because ApplyParams needs every button found above.
    /// </summary>
    public void Create(Node node, int index, ShopConfig.Vehicle prices, IUserInfoHolder userInfoHolder)
    {
      _node = node;

      _index = index;
      _prices = prices;
      _userInfoHolder = userInfoHolder;
      _buyBtn = _node.FindById<ButtonNode>("unlockBtn");
      _buyBtn.Clicked += OnBuy;
      var label = _buyBtn.FindById<TextRendererNode>("price");
      label.EditedLine.Text = prices.Price.ToString();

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

      _items[(int) Upgrade.Weapon] = _weapon;
      _items[(int) Upgrade.Gun] = _gun;
      _items[(int) Upgrade.Shield] = _shield;
      _items[(int) Upgrade.SideWeapon] = _side;

      for (var i = 0; i < (int) Upgrade.Count; ++i)
      {
        // item is declared inside the loop, so each lambda captures its own button and opens that
        // one.
        var item = _items[i];
        item.Clicked += () => { Open(item); };
      }

      ApplyParams(Params);
    }

    /// <summary>
    /// The car is marked purchased and the card redrawn in its owned state only when the gem
    /// payment reports success.
    /// </summary>
    private void OnBuy()
    {
      SoundsCommon.PlayButtonClick();
      var money = _userInfoHolder.Profile.PayGems(_prices.Price);
      if (money)
      {
        Params.Purchased = true;
        ApplyParams(Params);
        OnPurchase("Car", _prices.Price, global::BelviRen.Common.Lobby.Shop.Enums.Currency.Gems);
      }
    }

    /// <summary>
    /// The guard allows an upgrade while the level is 9 or less, and the price of leaving level L
    /// is Shield[L - 1], so level 2 costs Shield[1].
    /// </summary>
    private void UpgradeShield()
    {
      if (Params.ShieldLevel - 1 < 9)
      {
        SoundsCommon.PlayButtonClick();
        var price = _prices.Shield[Params.ShieldLevel - 1];
        var money = _userInfoHolder.Profile.PayCoins(price);
        if (money)
        {
          Params.ShieldLevel += 1;
          // After the increment, level and index are both the new level minus one, so the label
          // shows the next price and the bar fills to that value.
          SetLevel(_upgradeShield, _shieldUpgrade, Params.ShieldLevel - 1, Params.ShieldLevel - 1, _prices.Shield);
      
          UpdateShield(Params.ShieldLevel);
          OnPurchase("Shield", price, global::BelviRen.Common.Lobby.Shop.Enums.Currency.Coins);
        }        
      }
    }

    /// <summary>
    /// Level 0 means not owned, so the first purchase costs MachineGun.Price in gems and later ones
    /// cost Upgrades[level - 1] in coins.
    /// </summary>
    private void UpgradeMachineGun()
    {
      if (Params.MachineGunLevel - 1 < 9)
      {
        SoundsCommon.PlayButtonClick();

        if (Params.MachineGunLevel == 0)
        {
          var money = _userInfoHolder.Profile.PayGems(_prices.MachineGun.Price);
          if (money)
          {
            Params.MachineGunLevel += 1;
            SetLevel(_upgradeMachineGun, _machineGunUpgrade, Params.MachineGunLevel, _prices.MachineGun);
            UpdateMachineGun(Params.MachineGunLevel);
            OnPurchase("MachineGun", _prices.MachineGun.Price, global::BelviRen.Common.Lobby.Shop.Enums.Currency.Gems);
          }
        }
        else
        {
          var price = _prices.MachineGun.Upgrades[Params.MachineGunLevel - 1];
          var money = _userInfoHolder.Profile.PayCoins(price);
          if (money)
          {
            Params.MachineGunLevel += 1;
            SetLevel(_upgradeMachineGun, _machineGunUpgrade, Params.MachineGunLevel, _prices.MachineGun);
            UpdateMachineGun(Params.MachineGunLevel);
            OnPurchase("MachineGun", price, global::BelviRen.Common.Lobby.Shop.Enums.Currency.Coins);
          }
        }
      }
    }

    private void UpgradeWeapon()
    {
      // The onboarding highlight is reset on the first click, whether or not the payment then
      // succeeds.
      if (_isOnboarding)
      {
        _upgradeWeapon.StateMachine.Restart();
        _isOnboarding = false;
      }

      if (Params.WeaponLevel - 1 < 9)
      {
        SoundsCommon.PlayButtonClick();
        var price = _prices.Weapon[Params.WeaponLevel - 1];
        var money = _userInfoHolder.Profile.PayCoins(price);
        if (money)
        {
          Params.WeaponLevel = Params.WeaponLevel + 1;
        
          SetLevel(_upgradeWeapon, _weaponUpgrade, Params.WeaponLevel - 1, Params.WeaponLevel - 1, _prices.Weapon);
          OnPurchase("Weapon", price, global::BelviRen.Common.Lobby.Shop.Enums.Currency.Coins);
        }
        
      }
    }

    /// <summary>
    /// Uses the same gems-then-coins scheme as the machine gun, with the SideGuns prices.
    /// </summary>
    private void UpgradeSideGun()
    {
      if (Params.SideGunsLevel - 1 < 9)
      {
        SoundsCommon.PlayButtonClick();
        var money = false;
        if (Params.SideGunsLevel == 0)
        {
          money = _userInfoHolder.Profile.PayGems(_prices.SideGuns.Price);
          if (money)
          {
            Params.SideGunsLevel += 1;
            SetLevel(_upgradeSideWeapon, _sideWeaponUpgrade, Params.SideGunsLevel, _prices.SideGuns);
            OnPurchase("SideGuns", _prices.SideGuns.Price, global::BelviRen.Common.Lobby.Shop.Enums.Currency.Gems);
          }
        }
        else
        {
          var price = _prices.SideGuns.Upgrades[Params.SideGunsLevel - 1];
          money = _userInfoHolder.Profile.PayCoins(price);
          if (money)
          {
            Params.SideGunsLevel += 1;
            SetLevel(_upgradeSideWeapon, _sideWeaponUpgrade, Params.SideGunsLevel, _prices.SideGuns);
            OnPurchase("SideGuns", price, global::BelviRen.Common.Lobby.Shop.Enums.Currency.Coins);
          }
        }  
      }      
    }

    /// <summary>
    /// At level 0 this shows the diamond icon and the base price and leaves the bars untouched. A
    /// higher level switches to coins and delegates with index current - 1 into Upgrades. For
    /// example, current 3 with nine upgrades shows Upgrades[2] and sets the bars to 3 of 10.
    /// </summary>
    private void SetLevel(ButtonNode button, List<ProgressBarNode> progress, int current, ShopConfig.Vehicle.Upgrade prices)
    {
      var node = button.FindById<Node>("diamondCoin");
      node.StateMachine.SendEvent(new ParamEvent<string>(current == 0 ? Diamonds : Coins));
      if (current > 0)
      {
        SetLevel(button, progress, current, current - 1, prices.Upgrades);
      }
      else
      {
        var label = button.FindById<TextRendererNode>("price");
        label.EditedLine.Text = prices.Price.ToCommaSeparatedString();
      }
    }

    private void UpdateShield(int level)
    {
      // Level 3 sends "armor_2", so the state name is always one below the level.
      var shieldString = string.Format("armor_{0}", level - 1);
      _node.StateMachine.SendEvent(new ParamEvent<string>(shieldString));
    }

    private void UpdateMachineGun(int level)
    {
      // The card switches to the weapon state only when the machine gun is owned, that is at a
      // level above 0.
      if (level > 0)
      {
        _node.StateMachine.SendEvent(new ParamEvent<string>("weapon"));
      }
    }

    /// <summary>
    /// Always shows the coin icon. When index runs past the price table, the last price stays on
    /// the label and the button gets "dis1". The bar maximum is prices.Length + level - index,
    /// which equals prices.Length when the weapon and shield callers pass equal level and index.
    /// </summary>
    private void SetLevel(ButtonNode button, List<ProgressBarNode>  progress, int level, int index, int[] prices)
    {
      var node = button.FindById<Node>("diamondCoin");
      node.StateMachine.SendEvent(new ParamEvent<string>(Coins));

      var label = button.FindById<TextRendererNode>("price");
      if (index < prices.Length)
      {
        label.EditedLine.Text = prices[index].ToString();
      }
      else
      {
        label.EditedLine.Text = prices[prices.Length - 1].ToString();
        button.StateMachine.SendEvent(new ParamEvent<string>("dis1"));
      }

      for (int i = 0; i < progress.Count; i++)
      {
        progress[i].Numeric.SetValues(0, level, prices.Length + level - index);
      }
    }

    /// <summary>
    /// _locked is cleared first and set again only in the level-too-low branch, so repeated calls
    /// reflect the current profile.
    /// </summary>
    private void ApplyParams(VehicleParams carParams)
    {
      _locked = false;
      if (carParams.Purchased)
      {
        _node.StateMachine.SendEvent(new ParamEvent<string>("unlock"));
        SetLevel(_upgradeSideWeapon, _sideWeaponUpgrade, carParams.SideGunsLevel, _prices.SideGuns);
        SetLevel(_upgradeMachineGun, _machineGunUpgrade, carParams.MachineGunLevel, _prices.MachineGun);
        SetLevel(_upgradeWeapon, _weaponUpgrade, carParams.WeaponLevel - 1, carParams.WeaponLevel - 1, _prices.Weapon);
        SetLevel(_upgradeShield, _shieldUpgrade, carParams.ShieldLevel - 1, carParams.ShieldLevel - 1, _prices.Shield);
        UpdateShield(Params.ShieldLevel);
        UpdateMachineGun(Params.MachineGunLevel);
      }
      else
      {
        // For a car not yet owned, the buy state shows once the profile level reaches the required
        // level; otherwise the lock state shows along with that required level.
        if (_userInfoHolder.Profile.Level >= _prices.Level)
        {
          _node.StateMachine.SendEvent(new ParamEvent<string>("buy"));
        }
        else
        {
          _node.StateMachine.SendEvent(new ParamEvent<string>("lock"));
          var label = _node.FindById<TextRendererNode>("level");
          label.EditedLine.Text = _prices.Level.ToString();
          _locked = true;
        }
      }
    }

    /// <summary>
    /// Each touch location is made relative to an upgrade button's world position before its
    /// touchable area is tested, and the int casts truncate fractions.
    /// </summary>
    public void SendEvent(AbstractTouchEvent touchEvent)
    {
      var isInTouchArea = false;
      foreach (var upgradeButtonItem in _upgradeButtonItemsList)
      {
        var touchPos = new Vector2D(touchEvent.Touch.Location.X, touchEvent.Touch.Location.Y) -
            upgradeButtonItem.TransformModel.WorldPosition;

        if (upgradeButtonItem.TouchableArea.Contains(new Point((int)touchPos.X, (int)touchPos.Y)))
        {
          isInTouchArea = true;
          break;
        }
      }

      // A touch outside all upgrade buttons sends "up" to every item and clears the flag, so taps
      // on upgrade buttons leave the panel open.
      if (_resetFlag && !isInTouchArea)
      {
        foreach (var item in _items)
        {
          item.StateMachine.SendEvent(UpParamEvent);
        }
        _resetFlag = false;
      }
    }

    /// <summary>
    /// Marks a panel as open, opens the chosen item, hides the other three and reports its display
    /// name; any exception is reported through OnDetailsFailed and rethrown.
    /// </summary>
    private void Open(Node node)
    {
      try
      {
        _resetFlag = true;
        node.StateMachine.SendEvent(OpenParamEvent);
        for (var i = 0; i < (int)Upgrade.Count; ++i)
        {
          var item = _items[i];
          if (item != node) item.StateMachine.SendEvent(HideParamEvent);
        }
        OnDetailsOpen(GetItemName(node.Id));
      }
      catch
      {
        OnDetailsFailed(GetItemName(node.Id));
        throw;
      }
    }

    /// <summary>
    /// Ids that match no case fall through and are returned unchanged.
    /// </summary>
    private string GetItemName(string nodeId)
    {
      switch (nodeId)
      {
        case "weaponBtn":
          return "Weapon";
        case "shieldBtn":
          return "Shield";
        case "sideBtn":
          return "Side Guns";
        case "gunBtn":
          return "Machine Gun";
      }
      return nodeId;
    }

    public void Destroy()
    {
      _upgradeButtonItemsList.Clear();
      _node.Dispose();
    }

    public void ShowUpgrade(Upgrade upgrade)
    {
      Open(_items[(int) upgrade]);
    }

    /// <summary>
    /// Opens the weapon panel and plays "anim1" on its upgrade button; UpgradeWeapon restarts that
    /// button's state machine on the next click.
    /// </summary>
    public void ShowOnboarding()
    {
      _isOnboarding = true;
      ShowUpgrade(Upgrade.Weapon);
      _upgradeWeapon.StateMachine.SendEvent(AnimateParamEvent);
    }

    /// <summary>
    /// The values double as indices into _items and Count as the array length, so Count must stay
    /// last.
    /// </summary>
    public enum Upgrade
    {
      Weapon = 0,
      Gun,
      Shield,
      SideWeapon,
      Count
    };
  }
}
