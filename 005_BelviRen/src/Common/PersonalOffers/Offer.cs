/*
 * Wraps a server-supplied PersonalOffer with the time it started and a flag for whether it is on
 * screen, and converts between the server's trigger strings and the TriggerType enum. The string
 * constants are the wire values. ToServerTrigger maps an enum value to its string, ToTriggerEnum
 * maps a string back, and Trigger applies ToTriggerEnum to the wrapped offer's TriggerType each
 * time it is read.
 */
using System;

using BelviRen.Social.Network.Api.Payment.Dto;

namespace BelviRen.Common.PersonalOffers
{
	public class Offer
	{
        public const string OnOpenMainScreen = "on_open";
        public const string OnClosePaymentPage = "on_close_payment_page";
        public const string OnNotEnoughGems = "on_not_enough_gems";
        public const string OnOpenShopScreen = "on_open_shop";
        public const string NewCarOpenning = "on_new_car_opening";
        public const string OnNotEnoughCoins = "on_not_enough_coins";
        public const string OnNotEnoughLives = "on_not_enough_lives";

        public Offer(PersonalOffer personalOffer, DateTime startTime)
        {
            this.PersonalOffer = personalOffer;
            this.StartTime = startTime;
        }

        public PersonalOffer PersonalOffer { get; private set; }
        public DateTime StartTime { get; private set; }

        public TriggerType Trigger
        {
            get
            {
                // This is recomputed on every read, so a later change to PersonalOffer.TriggerType
                // shows up here. A string with no match yields Unknown, not an error.
                return ToTriggerEnum(PersonalOffer.TriggerType);
            }
        }

        public bool IsBeingViewed { get; set; }

        public static string ToServerTrigger(TriggerType type)
        {
            switch (type)
            {
                case TriggerType.OnOpenMainScreen:
                    return OnOpenMainScreen;
                case TriggerType.OnClosePaymentPage:
                    return OnClosePaymentPage;
                case TriggerType.OnNotEnoughCoins:
                    return OnNotEnoughCoins;
                case TriggerType.OnNotEnoughLives:
                    return OnNotEnoughLives;
                case TriggerType.OnNotEnoughGems:
                    return OnNotEnoughGems;
                case TriggerType.OnOpenShopScreen:
                    return OnOpenShopScreen;
                case TriggerType.NewCarOpenning:
                    return NewCarOpenning;
                default:
                    // Every enum value without a wire string, including TriggerType.Unknown, ends
                    // up here. So a string that ToTriggerEnum mapped to Unknown cannot be sent
                    // back through this method.
                    throw new System.ArgumentException("Unknown trigger type");
            }
        }

		public static TriggerType ToTriggerEnum(string trigger)
		{
			switch (trigger)
			{
			    case OnOpenMainScreen:
					return TriggerType.OnOpenMainScreen;
                case OnClosePaymentPage:
                    return TriggerType.OnClosePaymentPage;
                case OnNotEnoughGems:
                    return TriggerType.OnNotEnoughGems;
                case OnNotEnoughCoins:
                    return TriggerType.OnNotEnoughCoins;
                case OnNotEnoughLives:
                    return TriggerType.OnNotEnoughLives;
				case OnOpenShopScreen:
					return TriggerType.OnOpenShopScreen;
				case NewCarOpenning:
					return TriggerType.NewCarOpenning;
				// Unlike ToServerTrigger, this direction never throws: an unmatched or null string
				// becomes Unknown.
				default:
					return TriggerType.Unknown;
			}
		}
	}
}
