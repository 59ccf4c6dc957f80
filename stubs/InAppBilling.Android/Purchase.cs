// Stands in for InAppBilling.Android's Purchase: a completed purchase as the store reports it, its
// JSON made from the purchase itself. The stand-in store has no signing key, so it is unsigned.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace InAppBilling.Android
{
	public sealed class Purchase
	{
		internal Purchase(string sku, string itemType, string developerPayload)
		{
			ItemType = itemType;
			DeveloperPayload = developerPayload;
			Signature = string.Empty;
			OriginalJson = JsonSerializer.Serialize(new Dictionary<string, object>
			{
				{ "orderId", Guid.NewGuid().ToString() },
				{ "productId", sku },
				{ "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
				{ "purchaseState", 0 },
				{ "developerPayload", developerPayload },
				{ "purchaseToken", Guid.NewGuid().ToString("N") }
			});
		}

		public string ItemType { get; private set; }
		public string DeveloperPayload { get; private set; }
		public string OriginalJson { get; private set; }
		public string Signature { get; private set; }
	}
}
