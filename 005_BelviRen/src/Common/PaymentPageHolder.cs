/*
 * Keeps the gems and lives payment pages in memory and picks a gems payment option for a requested
 * amount. Each Id getter returns -1 when its page is unset or has no Id. GetGemsPackage walks the
 * options in list order and returns the first one whose end value reaches the requested count, or
 * else the last option.
 */
using Autofac.Features.OwnedInstances;
using BelviRen.Social.Network.Api.Payment.Dto;
using BelviRen.Network;
using Newtonsoft.Json;
using System.Linq;

namespace BelviRen.Common
{
   public class PaymentPageHolder : IPaymentPageHolder
    {
        public PaymentPageHolder()
        {   
        }
  

      public PaymentPage GemsPaymentPage { get; set; }

      public bool HasGemsPaymentPage { get { return GemsPaymentPage != null; } }

      public long GetGemsPaymentPageId() { return HasGemsPaymentPage ? GemsPaymentPage.Id ?? -1 : -1; }


      public PaymentPage LivesPaymentPage { get; set; }

      public bool HasLivesPaymentPage { get { return LivesPaymentPage != null; } }

      public long GetLivesPaymentPageId() { return HasLivesPaymentPage ? LivesPaymentPage.Id ?? -1 : -1; }

    }

public static class PaymentPageEx 
{   
  public static PaymentOption GetGemsPackage(this PaymentPage pp, int gemsCount)
   {

        for (var i = 0; i < pp.PaymentOptions.Count; i++)
        {
            // A missing EndValue counts as 0, so such an option matches only a count of 0 or less;
            // with end values 10 and 50, a count of 30 picks the 50 option.
            var endValue = pp.PaymentOptions[i].EndValue.HasValue ? (int)pp.PaymentOptions[i].EndValue.Value : 0;
            if(endValue >= gemsCount)
            {
                return pp.PaymentOptions[i];
            }
            
        }

        // Enumerable.Last throws when PaymentOptions is empty.
        return pp.PaymentOptions.Last();
   }

}

}
