/*
 * Records a currency conversion as a "conversionEvent". It reports the item and amount received,
 * the currency spent and its amount, the screen source, and the profile's balances, lives and
 * level.
 */
namespace BelviRen.Social.Analytics.Events {
	using BelviRen.Lobby.Exchange;
	using BelviRen.Lobby.Shop;
	using BelviRen.Social.Analytics.Models;
	using BelviRen.Social.Services;

	class ExchangeEvent : BaseClientEvent
	{
		private readonly ExchangeScreen.Source _category;
		private readonly string _item;
		private readonly int _amount;
		private readonly Currency _currency;
		private readonly IUserInfoHolder _userInfoHolder;
		private readonly string _exchangeId;
		private int _currencyAmount;

		public ExchangeEvent(IUserInfoHolder userInfoHolder, string exchangeId, ExchangeScreen.Source category, string item, int amount, Currency currency, int currencyAmount) : base("conversionEvent")
		{
			_userInfoHolder = userInfoHolder;
			_category = category;
			_item = item;
			_amount = amount;
			_currency = currency;
			_exchangeId = exchangeId;
			_currencyAmount = currencyAmount;
		}

		public override IClientEventModel GetModel()
		{
			// Only the balance of the event's currency is adjusted: with Currency.Coins, 100 coins
			// in the profile and _amount 50, CoinsBalance is 150 while DiamondBalance stays the
			// profile's gems.
			return new ExchangeEventModel
			{
				EventTs = EventTs.ToString(),
				SessionState = "online",
				CoinsBalance = _currency == Currency.Coins ? _userInfoHolder.Profile.Coins + _amount : _userInfoHolder.Profile.Coins,
				DiamondBalance = _currency == Currency.Gems ? _userInfoHolder.Profile.Gems + _amount : _userInfoHolder.Profile.Gems,
				Lives = _userInfoHolder.Profile.Lives,
				UserLevel = _userInfoHolder.Profile.Level,
				ConversionId = _exchangeId,
				ConvToType = _item,
				ConversionSource = _category.ToString(),
				ConvFromType = _currency.ToString(),
				ConvToAmount = _amount,
				ConvFromAmount = _currencyAmount
			};
		}
	}
}
