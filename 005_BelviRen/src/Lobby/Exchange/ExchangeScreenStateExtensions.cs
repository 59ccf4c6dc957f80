/*
 * Maps an exchange screen state to analytics event names and values, and maps a converted currency
 * to its conversion event. For lives, the payment-page variant is picked only when the holder has
 * a lives page. PaymentOptionEx converts between server PaymentOption DTOs and config
 * ProductPackage entries, so both rate sources share one display and purchase path. Each mapping
 * throws NotSupportedException for any value it does not list.
 */
using System;
using BelviRen.Common;
using BelviRen.Common.Lobby.Shop.Enums;
using BelviRen.Common.Social.Analytics.Events;
using BelviRen.Network.Utils;
using BelviRen.Social.Network.Api.Payment.Dto;

namespace BelviRen.Lobby.Exchange
{
    static class ExchangeScreenStateExtensions
    {
        /// <summary>
        /// For example, lives with a payment page give LivesPaymentPageLoadingTime, and without one
        /// LivesLoadingTime.
        /// </summary>
        public static GenericEvent.EventName GetLoadingEventName(this ExchangeScreen.State state, IPaymentPageHolder paymentPageHolder)
        {
            switch (state)
            {
                case ExchangeScreen.State.Gems:
                    return GenericEvent.EventName.PaymentPageLoadingTime;
                case ExchangeScreen.State.Coins:
                    return GenericEvent.EventName.CoinsLoadingTime;
                case ExchangeScreen.State.Lives:
                    return paymentPageHolder.HasLivesPaymentPage ? GenericEvent.EventName.LivesPaymentPageLoadingTime: GenericEvent.EventName.LivesLoadingTime;
                default:
                    throw new NotSupportedException("This state is not supported");
            }
        }

        /// <summary>
        /// Uses the same lives split as the loading event: LivesPaymentPageAction with a lives
        /// page, LivesAction without.
        /// </summary>
        public static GenericEvent.EventName GetActionEventName(this ExchangeScreen.State state, IPaymentPageHolder paymentPageHolder)
        {
            switch (state)
            {
                case ExchangeScreen.State.Gems:
                    return GenericEvent.EventName.PaymentPageAction;
                case ExchangeScreen.State.Coins:
                    return GenericEvent.EventName.CoinsAction;
                case ExchangeScreen.State.Lives:
                    return paymentPageHolder.HasLivesPaymentPage ? GenericEvent.EventName.LivesPaymentPageAction : GenericEvent.EventName.LivesAction;
                default:
                    throw new NotSupportedException("This state is not supported");
            }
        }

        /// <summary>
        /// Coins, and lives without a page, both report a conversion start; only payment-page
        /// purchases report a purchase start.
        /// </summary>
        public static GenericEvent.EventValue GetActionStartEventValue(this ExchangeScreen.State state, IPaymentPageHolder paymentPageHolder)
        {
            switch (state)
            {
                case ExchangeScreen.State.Gems:
                    return GenericEvent.EventValue.StartPurchase;
                case ExchangeScreen.State.Lives:
                    return paymentPageHolder.HasLivesPaymentPage ? GenericEvent.EventValue.StartLivesPurchase : GenericEvent.EventValue.StartConversion;
                case ExchangeScreen.State.Coins:
                    return GenericEvent.EventValue.StartConversion;
                default:
                    throw new NotSupportedException("This state is not supported");
            }
        }

        /// <summary>
        /// Only coins and lives have a conversion event, so Gems or any other currency throws.
        /// </summary>
        public static GenericEvent.EventName GetConversionEventName(this Currency currency)
        {
            switch (currency)
            {
                case Currency.Coins:
                    return GenericEvent.EventName.CoinsConversion;
                case Currency.Lives:
                    return GenericEvent.EventName.LivesConversion;
                default:
                    throw new NotSupportedException("This state is not supported");
            }
        }
    }

    internal static class PaymentOptionEx
    {
        /// <summary>
        /// Reads .Value on each nullable field, so an option missing EndValue, Price,
        /// DiscountInPercent or Default throws InvalidOperationException. The int casts truncate
        /// toward zero, so an EndValue of 99.9 becomes a Count of 99.
        /// </summary>
        public static CurrenciesConfig.ProductPackage ToProductPackage(this PaymentOption option)
        {
            return new CurrenciesConfig.ProductPackage
            {
                Count = (int)option.EndValue.Value,
                Price = (float)option.Price.Value,
                Sale = (int)option.DiscountInPercent.Value,
                BestBuy = option.Default.Value,
                Product = option.ProviderProductId
            };
        }

        /// <summary>
        /// Used for config gems packages when no gems payment page exists. Id is fixed at 0, and
        /// Type holds the description text that EnumEx.GetDescription returns for the option type.
        /// </summary>
        public static PaymentOption ToPaymentOption(this CurrenciesConfig.ProductPackage productPackage, OptionType type)
        {
            return new PaymentOption
            {
                EndValue = productPackage.Count,
                Price = productPackage.Price,
                DiscountInPercent = productPackage.Sale,
                Default = productPackage.BestBuy,
                ProviderProductId = productPackage.Product,
                Type = EnumEx.GetDescription(type),
                Id = 0
            };
        }
    }
}
