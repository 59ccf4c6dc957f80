/*
 * Reports a currency exchange as a "conversionEvent". The constructor stores the exchange details,
 * and GetModel builds an ExchangeEventModel from them and from the holder's current profile. Two
 * corrections then adjust the balances: one adds back the currency amount paid, the other
 * subtracts the item amount received.
 */
using BelviRen.Common.Lobby.Shop.Enums;
using BelviRen.Lobby.Exchange;
using BelviRen.Social.Analytics.Models;
using BelviRen.Social.Services;

namespace BelviRen.Social.Analytics.Events
{
	internal class ConversionEvent : ClientEvent
	{
	    private readonly ExchangeScreen.Source _category;
		private readonly string _item;
		private readonly int _amount;
		private readonly Currency _currency;
		private readonly IUserInfoHolder _userInfoHolder;
		private readonly string _exchangeId;
		private readonly int _currencyAmount;
        private readonly string _raceId;

		public ConversionEvent(
			IUserInfoHolder userInfoHolder, 
            string exchangeId, 
            ExchangeScreen.Source category, 
            string item, 
            int amount, 
            Currency currency,
            int currencyAmount,
            string raceId=null)
            : base("conversionEvent")
		{
			_userInfoHolder = userInfoHolder;
			_category = category;
			_item = item;
			_amount = amount;
			_currency = currency;
            _exchangeId = exchangeId;
            _currencyAmount = currencyAmount;
            _raceId = raceId;
		}

		public override IClientEventModel GetModel()
		{
			ExchangeEventModel model = new ExchangeEventModel
			{
				EventTs = EventTs.ToString(),
				SessionState = "online",
				CoinsBalance = _userInfoHolder.Profile.Coins,
				DiamondBalance = _userInfoHolder.Profile.Gems,
				Lives = _userInfoHolder.Profile.Lives,
                UserLevel = _userInfoHolder.Profile.Level,
				ConversionId = _exchangeId,
				ConvToType = _item,
				ConversionSource = _category.ToString(),
				ConvFromType = _currency.ToString(),
				ConvToAmount = _amount,
				ConvFromAmount = _currencyAmount,
                RaceId = _raceId,
			};
			// For example, if the profile shows 500 coins and 10 gems after trading 5 gems for 200
			// coins, the currency step makes gems 15 and the item step makes coins 300. Currencies
			// other than Coins and Gems leave balances unchanged, and so do items other than the
			// exact, case-sensitive strings "Coins", "Gems" and "Lives".
			CorrectCurrencyBalance(model);
			CorrectItemBalance(model);

			return model;
		}

		private void CorrectCurrencyBalance(ExchangeEventModel model)
		{
			switch (_currency)
			{
				case Currency.Coins:
					model.CoinsBalance += _currencyAmount;
					break;
				case Currency.Gems:
					model.DiamondBalance += _currencyAmount;
					break;
			}
		}

		private void CorrectItemBalance(ExchangeEventModel model)
		{
			switch (_item)
			{
				case "Coins":
					model.CoinsBalance -= _amount;
					break;
				case "Gems":
					model.DiamondBalance -= _amount;
					break;
				case "Lives":
					model.Lives -= _amount;
					break;
			}
		}
	}
}
