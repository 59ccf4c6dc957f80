// Stands in for InAppBilling.Android's requests and their responses, each answered by the stand-in
// store (BillingService): product details, owned purchases, a purchase and its consumption.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace InAppBilling.Android
{
	public abstract class BillingRequest<TResponse> where TResponse : BillingResponse
	{
		internal abstract TResponse Answer();
	}

	/// <summary>
	/// Google Play billing's response codes; -1005 is the helper's "user cancelled" of a purchase flow.
	/// </summary>
	public class BillingResponse
	{
		internal const int Ok = 0;
		internal const int ItemNotOwned = 8;
		internal const int UserCancelled = -1005;

		internal BillingResponse(int responseCode, string message)
		{
			ResponseCode = responseCode;
			Message = message;
		}

		public int ResponseCode { get; private set; }
		public string Message { get; private set; }

		public bool Success
		{
			get { return ResponseCode == Ok; }
		}
	}

	/// <summary>
	/// The store lists each product asked for, of whatever type.
	/// </summary>
	public sealed class GetSkuDetails : BillingRequest<GetSkuDetailsResponse>
	{
		private readonly string[] _skus;

		public GetSkuDetails(string itemType, string[] skus)
		{
			_skus = skus;
		}

		internal override GetSkuDetailsResponse Answer()
		{
			return new GetSkuDetailsResponse(_skus.Select(sku => new SkuDetail(sku)).ToList());
		}
	}

	public sealed class GetSkuDetailsResponse : BillingResponse
	{
		internal GetSkuDetailsResponse(IList<SkuDetail> details)
			: base(Ok, "OK")
		{
			Details = details;
		}

		public IList<SkuDetail> Details { get; private set; }
	}

	public sealed class GetPurchases : BillingRequest<GetPurchasesResponse>
	{
		private readonly string _itemType;

		public GetPurchases(string itemType)
		{
			_itemType = itemType;
		}

		internal override GetPurchasesResponse Answer()
		{
			return new GetPurchasesResponse(BillingService.Owned.Where(p => p.ItemType == _itemType).ToList());
		}
	}

	public sealed class GetPurchasesResponse : BillingResponse
	{
		internal GetPurchasesResponse(IList<Purchase> purchasedItems)
			: base(Ok, "OK")
		{
			PurchasedItems = purchasedItems;
		}

		public IList<Purchase> PurchasedItems { get; private set; }
	}

	public sealed class GetBuyIntent : BillingRequest<GetBuyIntentResponse>
	{
		private readonly string _sku;
		private readonly string _itemType;
		private readonly string _developerPayload;

		public GetBuyIntent(string sku, string itemType, string developerPayload)
		{
			_sku = sku;
			_itemType = itemType;
			_developerPayload = developerPayload;
		}

		/// <summary>
		/// Unpaid, the purchase flow ends cancelled; paid by a test, the purchase is made and owned.
		/// </summary>
		internal override GetBuyIntentResponse Answer()
		{
			if (!BillingService.PaidForTest.Remove(_sku))
			{
				return new GetBuyIntentResponse(BillingResponse.UserCancelled, "Purchase of " + _sku + " not completed: unpaid", null);
			}
			var purchase = new Purchase(_sku, _itemType, _developerPayload);
			BillingService.Owned.Add(purchase);
			return new GetBuyIntentResponse(BillingResponse.Ok, "OK", purchase);
		}
	}

	public sealed class GetBuyIntentResponse : BillingResponse
	{
		internal GetBuyIntentResponse(int responseCode, string message, Purchase purchase)
			: base(responseCode, message)
		{
			Purchase = purchase;
		}

		public Purchase Purchase { get; private set; }
	}

	public sealed class ConsumePurchase : BillingRequest<BillingResponse>
	{
		private readonly Purchase _purchase;

		public ConsumePurchase(Purchase purchase)
		{
			_purchase = purchase;
		}

		internal override BillingResponse Answer()
		{
			return BillingService.Owned.Remove(_purchase)
				? new BillingResponse(BillingResponse.Ok, "OK")
				: new BillingResponse(BillingResponse.ItemNotOwned, "Item not owned");
		}
	}

	/// <summary>
	/// A product as the store lists it. The stand-in store has no price list: the price is 0, in the
	/// currency of the device's country.
	/// </summary>
	public sealed class SkuDetail
	{
		internal SkuDetail(string sku)
		{
			Sku = sku;
			var country = Java.Util.Locale.Default.Country;
			PriceCurrencyCode = (country.Length == 0 ? RegionInfo.CurrentRegion : new RegionInfo(country)).ISOCurrencySymbol;
		}

		public string Sku { get; private set; }
		public string PriceCurrencyCode { get; private set; }
		public long PriceAmountMicros { get; private set; }
	}
}
