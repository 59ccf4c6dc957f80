/*
 * Drives the shop's booster page: six buy buttons, each paired by index with a progress bar and a
 * price label. Five boosters are bought with coins level by level from price tables in the shop
 * config. The sixth is a one-off double-coins purchase paid in gems. Create must run first,
 * because it fills the node arrays and wires the click handlers that every other method reads.
 * Each successful purchase raises the level in the profile, redraws that row through SetLevel and
 * raises OnPurchase with a name, the price and the currency.
 */
using System;
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Utils;

namespace BelviRen.Lobby.Shop
{
    internal class ShopBoosters : IShopItem
    {
        private const int ButtonsCount = 6;

        /// <summary>
        /// Starts as an empty handler, so the purchase methods can raise it without a null check
        /// even when nothing has subscribed.
        /// </summary>
        public event Action<string, int, Currency> OnPurchase = (param0, param1, param2) => { };

        private readonly ButtonNode[] _buttons = new ButtonNode[ButtonsCount];
        private readonly ProgressBarNode[] _progess = new ProgressBarNode[ButtonsCount];
        private readonly TextRendererNode[] _prices = new TextRendererNode[ButtonsCount];

        private BelviRen.Common.Profile _profile;
        private ShopConfig _shopConfig;
        private Node _doubleCoins;

        /// <summary>
        /// Progress bar ids in button order; entry i must match buyBtn_i and price_i, since Create
        /// looks all three up with the same index.
        /// </summary>
        readonly string[] ProgressNames = new[]
            {
                "nitro_update", "magnet_update", "fire_update", "score_update",
                "repair_update", "coins_update"
            };

        public void Create(Node node, Common.Profile profile, ShopConfig shopConfig)
        {
            _profile = profile;
            _shopConfig = shopConfig;

            for (int i = 0; i < ButtonsCount; i++)
            {
                string id = string.Format("buyBtn_{0}", i);
                _buttons[i] = node.FindById<ButtonNode>(id);
                _progess[i] = node.FindById<ProgressBarNode>(ProgressNames[i]);
                _prices[i] = node.FindById<TextRendererNode>(string.Format("price_{0}", i));
            }

            _buttons[0].Clicked += UpNitro;
            _buttons[1].Clicked += UpMagnet;
            _buttons[2].Clicked += UpFirePower;
            _buttons[3].Clicked += UpDoubleScore;
            _buttons[4].Clicked += UpRepairKit;
            _buttons[5].Clicked += UpCoins;

            // The coin boosters are drawn from the stored levels here; the double-coins row at
            // index 5 has no level table and gets a single gem price instead.
            SetLevel(0, _profile.NitroLevel, _shopConfig.Nitro);
            SetLevel(1, _profile.MagnetLevel, _shopConfig.Magnet);
            SetLevel(2, _profile.FirePowerLevel, _shopConfig.FirePower);
            SetLevel(3, _profile.DoubleScoreLevel, _shopConfig.DoubleScore);
            SetLevel(4, _profile.RepairKitLevel, _shopConfig.RepairKit);
            _doubleCoins = node.FindById<Node>("week_checkbox");
            _prices[5].EditedLine.Text = _shopConfig.DoubleCoins.ToCommaSeparatedString();
            // A coins level above 1 means double coins was already bought, so its button and the
            // week checkbox are greyed out at once.
            if (_profile.CoinsLevel > 1)
            {
                _buttons[5].StateMachine.SendEvent(new ParamEvent<string>("dis"));
                _doubleCoins.StateMachine.SendEvent(new ParamEvent<string>("dis"));
            }
        }

        /// <summary>
        /// Paid in gems and raises CoinsLevel by one; after the purchase the row is disabled, and
        /// Create disables it again on later visits because the level is now above 1.
        /// </summary>
        private void UpCoins()
        {
            SoundsCommon.PlayButtonClick();
            var price = _shopConfig.DoubleCoins;
            if (_profile.PayGems(price))
            {
                _profile.CoinsLevel++;
                _buttons[5].StateMachine.SendEvent(new ParamEvent<string>("dis"));
                _doubleCoins.StateMachine.SendEvent(new ParamEvent<string>("dis"));
                OnPurchase("coins", price, Currency.Gems);
            }
        }

        /// <summary>
        /// Same pattern as the other coin boosters: levels start at 1, so the cost of the next step
        /// sits at level - 1, and at level 2 the next repair kit costs RepairKit[1]. The level is
        /// raised only if PayCoins succeeds.
        /// </summary>
        private void UpRepairKit()
        {
            SoundsCommon.PlayButtonClick();
            var price = _shopConfig.RepairKit[_profile.RepairKitLevel - 1];
            if (_profile.PayCoins(price))
            {
                _profile.RepairKitLevel++;
                SetLevel(4, _profile.RepairKitLevel, _shopConfig.RepairKit);
                OnPurchase("RepairKit", price, Currency.Coins);
            }
        }

        private void UpDoubleScore()
        {
            SoundsCommon.PlayButtonClick();
            var price = _shopConfig.DoubleScore[_profile.DoubleScoreLevel - 1];
            if (_profile.PayCoins(price))
            {
                _profile.DoubleScoreLevel++;
                SetLevel(3, _profile.DoubleScoreLevel, _shopConfig.DoubleScore);
                OnPurchase("DoubleScore", price, Currency.Coins);
            }
        }

        private void UpFirePower()
        {
            SoundsCommon.PlayButtonClick();
            var price = _shopConfig.FirePower[_profile.FirePowerLevel - 1];
            if (_profile.PayCoins(price))
            {
                _profile.FirePowerLevel++;
                SetLevel(2, _profile.FirePowerLevel, _shopConfig.FirePower);
                OnPurchase("FirePower", price, Currency.Coins);
            }
        }

        private void UpMagnet()
        {
            SoundsCommon.PlayButtonClick();
            var price = _shopConfig.Magnet[_profile.MagnetLevel - 1];
            if (_profile.PayCoins(price))
            {
                _profile.MagnetLevel++;
                SetLevel(1, _profile.MagnetLevel, _shopConfig.Magnet);
                OnPurchase("Magnet", price, Currency.Coins);
            }
        }

        private void UpNitro()
        {
            SoundsCommon.PlayButtonClick();
            var price = _shopConfig.Nitro[_profile.NitroLevel - 1];
            if (_profile.PayCoins(price))
            {
                _profile.NitroLevel++;
                SetLevel(0, _profile.NitroLevel, _shopConfig.Nitro);
                OnPurchase("Nitro", price, Currency.Coins);
            }
        }

        /// <summary>
        /// Shows a row at the given level. The progress bar gets 1, the level and prices.Length +
        /// 1, and the label shows the price of the next step. With a 4-entry table, level 2 shows
        /// prices[1]; level 5 is past the table, so the label keeps prices[3] and the button gets
        /// dis to mark the booster as maxed out.
        /// </summary>
        public void SetLevel(int index, int level, int[] prices)
        {
            var progress = _progess[index];
            var price = _prices[index];

            progress.Numeric.SetValues(1, level, prices.Length + 1);
            var idx = level - 1;
            if (idx < prices.Length)
            {
                price.EditedLine.Text = prices[idx].ToString();
            }
            else
            {
                price.EditedLine.Text = prices[prices.Length - 1].ToString();
                _buttons[index].StateMachine.SendEvent(new ParamEvent<string>("dis"));
            }
        }
    }
}
