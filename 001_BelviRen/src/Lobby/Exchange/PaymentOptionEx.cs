/*
 * Converts between the payment service's PaymentOption and the local CurrenciesConfig.Gem, so
 * screens can display and buy gem packages from either source alike.
 */
using BelviRen.Social.Network.Api.Payment.Dto;

namespace BelviRen.Lobby.Exchange
{
	internal static class PaymentOptionEx
	{
		public static CurrenciesConfig.Gem ToGem(this PaymentOption option)
		{
			return new CurrenciesConfig.Gem { Count = (int)option.EndValue.Value, Price = (float)option.Price.Value, Sale = (int)option.DiscountInPercent.Value, BestBuy = option.Default.Value, Product = option.ProviderProductId };
		}

		public static PaymentOption ToPaymentOption(this CurrenciesConfig.Gem gem)
		{
			// Id is always 0 for options built from local config.
			return new PaymentOption { EndValue = gem.Count, Price = gem.Price, DiscountInPercent = gem.Sale, Default = gem.BestBuy, ProviderProductId = gem.Product, Id = 0 };
		}
	}
}
