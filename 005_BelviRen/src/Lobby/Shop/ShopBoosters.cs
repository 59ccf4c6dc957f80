/*
 * Runs the boosters section of the shop: five boosters upgraded level by level with coins, and a
 * one-time double-coins purchase paid in gems. Create must run first, because it binds six
 * buttons, progress bars and price labels by index and shows the current levels. Each click
 * handler charges the profile, raises the level, refreshes that row and raises OnPurchase with an
 * item name, the price and the currency.
 */
using BelviRen.Common;
using BelviRen.Common.Lobby.Shop.Enums;
using BelviRen.Social.Services;
using BelviRen.Utils;

namespace BelviRen.Lobby.Shop
{

    internal class ShopBoosters : IShopItem
    {
        IUserInfoHolder _userInfoHolder;
        /// <summary>
        /// Starts with an empty handler so Invoke works with no subscribers.
        /// </summary>
        public event System.Action<string, int, Currency> OnPurchase = delegate { };
        /// <summary>
        /// Index i matches "buyBtn_i", "price_i" and ProgressNames[i], ordered nitro, magnet, fire
        /// power, double score, repair kit, coins.
        /// </summary>
        const int ButtonsCount = 6;

        ShopConfig _shopConfig;
        Pulse.Scene.ButtonNode[] _buttons = new Pulse.Scene.ButtonNode[ButtonsCount];
        Pulse.Scene.ProgressBarNode[] _progess = new Pulse.Scene.ProgressBarNode[ButtonsCount];
        Pulse.Scene.TextRendererNode[] _prices = new Pulse.Scene.TextRendererNode[ButtonsCount];
        Pulse.Scene.Node _doubleCoins;
        readonly string[] ProgressNames = { "nitro_update", "magnet_update", "fire_update", "score_update", "repair_update", "coins_update"};

        public ShopBoosters()
        {
        }

        /// <summary>
        /// Every node found here is used without a null check, so the scene must contain each id.
        /// </summary>
        public void Create(Pulse.Scene.Node node, IUserInfoHolder userInfoHolder, ShopConfig shopConfig)
        {
            _shopConfig = shopConfig;
            _userInfoHolder = userInfoHolder;
            for (int i = 0; i < ButtonsCount; i++)
            {
                string buttonId = string.Format("buyBtn_{0}", i);
                _buttons[i] = node.FindById<Pulse.Scene.ButtonNode>(buttonId);
                _progess[i] = node.FindById<Pulse.Scene.ProgressBarNode>(ProgressNames[i]);
                _prices[i] = node.FindById<Pulse.Scene.TextRendererNode>(string.Format("price_{0}", i));
            }
            _buttons[0].Clicked += UpNitro;
            _buttons[1].Clicked += UpMagnet;
            _buttons[2].Clicked += UpFirePower;
            _buttons[3].Clicked += UpDoubleScore;
            _buttons[4].Clicked += UpRepairKit;
            _buttons[5].Clicked += UpCoins;

            // Row 5 skips SetLevel: it shows one gem price and is disabled once CoinsLevel exceeds
            // 1.
            SetLevel(0, _userInfoHolder.Profile.NitroLevel, _shopConfig.Nitro);
            SetLevel(1, _userInfoHolder.Profile.MagnetLevel, _shopConfig.Magnet);
            SetLevel(2, _userInfoHolder.Profile.FirePowerLevel, _shopConfig.FirePower);
            SetLevel(3, _userInfoHolder.Profile.DoubleScoreLevel, _shopConfig.DoubleScore);
            SetLevel(4, _userInfoHolder.Profile.RepairKitLevel, _shopConfig.RepairKit);
            _doubleCoins = node.FindById<Pulse.Scene.Node>("week_checkbox");
            _prices[5].EditedLine.Text = _shopConfig.DoubleCoins.ToCommaSeparatedString();
            if (_userInfoHolder.Profile.CoinsLevel > 1)
            {
                _buttons[5].StateMachine.SendEvent(new Pulse.Events.ParamEvent<string>("dis"));
                _doubleCoins.StateMachine.SendEvent(new Pulse.Events.ParamEvent<string>("dis"));
            }
        }

        /// <summary>
        /// On a successful gem payment, CoinsLevel goes up and both the button and the week
        /// checkbox get "dis", which makes this a one-time purchase.
        /// </summary>
        void UpCoins()
        {
            SoundsCommon.PlayButtonClick();
            int price = _shopConfig.DoubleCoins;
            if (_userInfoHolder.Profile.PayGems(price))
            {
                _userInfoHolder.Profile.CoinsLevel++;
                _buttons[5].StateMachine.SendEvent(new Pulse.Events.ParamEvent<string>("dis"));
                _doubleCoins.StateMachine.SendEvent(new Pulse.Events.ParamEvent<string>("dis"));

                OnPurchase.Invoke("coins", price, Currency.Gems);
            }
        }
    
        void UpRepairKit()
        {
            SoundsCommon.PlayButtonClick();
            // Levels start at 1, so the next level's price is the entry at level - 1; nothing
            // changes when PayCoins returns false.
            int n = _shopConfig.RepairKit[_userInfoHolder.Profile.RepairKitLevel - 1];
            if (_userInfoHolder.Profile.PayCoins(n))
            {
                _userInfoHolder.Profile.RepairKitLevel++;
                SetLevel(4, _userInfoHolder.Profile.RepairKitLevel, _shopConfig.RepairKit);
                OnPurchase.Invoke("RepairKit", n, Currency.Coins);
            }
        }
        void UpDoubleScore()
        {
            SoundsCommon.PlayButtonClick();
            int n = _shopConfig.DoubleScore[_userInfoHolder.Profile.DoubleScoreLevel - 1];
            if (_userInfoHolder.Profile.PayCoins(n))
            {
                _userInfoHolder.Profile.DoubleScoreLevel++;
                SetLevel(3, _userInfoHolder.Profile.DoubleScoreLevel, _shopConfig.DoubleScore);
                OnPurchase.Invoke("DoubleScore", n, Currency.Coins);
            }
        }
        void UpFirePower()
        {
            SoundsCommon.PlayButtonClick();
            int n = _shopConfig.FirePower[_userInfoHolder.Profile.FirePowerLevel - 1];
            if (_userInfoHolder.Profile.PayCoins(n))
            {
                _userInfoHolder.Profile.FirePowerLevel++;
                SetLevel(2, _userInfoHolder.Profile.FirePowerLevel, _shopConfig.FirePower);
                OnPurchase.Invoke("FirePower", n, Currency.Coins);
            }
        }
        void UpMagnet()
        {
            SoundsCommon.PlayButtonClick();
            int n = _shopConfig.Magnet[_userInfoHolder.Profile.MagnetLevel - 1];
            if (_userInfoHolder.Profile.PayCoins(n))
            {
                _userInfoHolder.Profile.MagnetLevel++;
                SetLevel(1, _userInfoHolder.Profile.MagnetLevel, _shopConfig.Magnet);
                OnPurchase.Invoke("Magnet", n, Currency.Coins);
            }
        }
        void UpNitro()
        {
            SoundsCommon.PlayButtonClick();
            int n = _shopConfig.Nitro[_userInfoHolder.Profile.NitroLevel - 1];
            if (_userInfoHolder.Profile.PayCoins(n))
            {
                _userInfoHolder.Profile.NitroLevel++;
                SetLevel(0, _userInfoHolder.Profile.NitroLevel, _shopConfig.Nitro);
                OnPurchase.Invoke("Nitro", n, Currency.Coins);
            }

        }

        /// <summary>
        /// Shows a row's level and the price of the next one, with the bar running from 1 to
        /// prices.Length + 1. With 3 prices, level 1 shows prices[0]. Level 4 is past the end, so
        /// the last price stays shown and the button is sent "dis".
        /// </summary>
        public void SetLevel(int index, int level, int[] prices)
        {
            Pulse.Scene.ProgressBarNode progressBar = _progess[index];
            Pulse.Scene.TextRendererNode priceBar = _prices[index];

            progressBar.Numeric.SetValues(1, level, prices.Length + 1);

            int n = level - 1;
            if (n < prices.Length)
            {
                priceBar.EditedLine.Text = prices[n].ToString();
            }
            else
            {
                priceBar.EditedLine.Text = prices[prices.Length - 1].ToString();
                _buttons[index].StateMachine.SendEvent(new Pulse.Events.ParamEvent<string>("dis"));
            }
        }
    }
}
