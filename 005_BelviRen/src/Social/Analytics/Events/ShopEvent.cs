/*
 * Reports a shop operation as a "shopEvent" client event; balances, lives and level come from the
 * user's profile at the moment the model is built.
 */
using BelviRen.Common.Lobby.Shop.Enums;
using BelviRen.Network.Utils;
using BelviRen.Social.Analytics.Models;
using BelviRen.Social.Services;

namespace BelviRen.Social.Analytics.Events
{
    internal class ShopEvent : ClientEvent
    {
        private readonly ShopCategory _category;
        private readonly string _item;
        private readonly int _amount;
        private readonly Currency _currency;
        private readonly IUserInfoHolder _userInfoHolder;
        private readonly string _shopId;

        public ShopEvent(IUserInfoHolder userInfoHolder, string shopId,  ShopCategory category, string item, int amount, Currency currency) : base("shopEvent")
        {
            _userInfoHolder = userInfoHolder;
            _category = category;
            _item = item;
            _amount = amount;
            _currency = currency;
            _shopId = shopId;
        }

        /// <summary>
        /// Set by the caller after construction and reported only for the Car category; any other
        /// category sends null.
        /// </summary>
        public int? VehicleType { get; set; }
        
        /// <summary>
        /// Only the balance of the event's own currency is adjusted by the amount. With 1000 coins,
        /// an amount of 200 and Currency.Coins, CoinsBalance is 1200 while DiamondBalance stays at
        /// the profile's gems. Any other currency leaves both balances as the profile holds them.
        /// </summary>
        public override IClientEventModel GetModel()
        {
            return new ShopEventModel
            {
                EventTs = EventTs.ToString(),
                SessionState = "online",
                CoinsBalance = _currency == Currency.Coins ? _userInfoHolder.Profile.Coins + _amount : _userInfoHolder.Profile.Coins,
                DiamondBalance = _currency == Currency.Gems ? _userInfoHolder.Profile.Gems + _amount : _userInfoHolder.Profile.Gems,
                Lives = _userInfoHolder.Profile.Lives,
                UserLevel = _userInfoHolder.Profile.Level,
                VehicleType = _category == ShopCategory.Car ? VehicleType : null,
                ShopId = _shopId,
                ShopItem = _item,
                ShopCategory = _category.ToString(),
                ShopCurrency = _currency.ToString(),
                ShopAmount = _amount
            };

        }
    }
}
