/*
 * Returns the first payment option whose end value, with a missing value counted as 0, reaches the
 * gem count, or else the last option. For end values 100 and 500, a request for 300 gives the
 * second option.
 */
using BelviRen.Social.Network.Api.Payment.Dto;
using System.Linq;

namespace BelviRen.Common
{
    public static class PaymentPageEx
    {
        public static PaymentOption GetGemsPackage(this PaymentPage pp, int gemsCount)
        {
            for (int i = 0; i < pp.PaymentOptions.Count; i++)
            {
                var endValue = pp.PaymentOptions[i].EndValue.HasValue ? (int)pp.PaymentOptions[i].EndValue.Value : 0;
                if (endValue >= gemsCount)
                {
                    return pp.PaymentOptions[i];
                }
            }
            
            return pp.PaymentOptions.Last();
        }
    }
}
