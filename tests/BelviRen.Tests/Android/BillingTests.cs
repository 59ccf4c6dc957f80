using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using BelviRen.Android.Common;
using BelviRen.Payments.Exceptions;
using InAppBilling.Android;
using Xunit;

namespace BelviRen.Tests.Android
{
	public class BillingTests
	{
		private class PaymentActivity : IPaymentActivity
		{
			public Activity AndroidActivity
			{
				get { return null; }
			}

			public event Action<int, Result, Intent> HandleActivityResult = delegate { };
		}

		[Fact]
		public async Task UnpaidPurchaseIsCancelledAndAPaidOneIsValidatedThenConsumed()
		{
			var facade = new BillingServiceFacade(new PaymentActivity(), new BillingService(), null);
			var manager = new AndroidTransactionManager(facade);
			manager.Initialize();
			var product = await new AndroidProdustStore(facade).GetProductAsync("billing_test_coins");
			Assert.Equal("billing_test_coins", product.ProductId);

			// Nothing has been paid for yet, so this start must fail as a user cancel.
			await Assert.ThrowsAsync<UserCanceledException>(() => manager.StartTransaction(product));

			BillingService.CompletePurchaseForTest("billing_test_coins");
			var transaction = await manager.StartTransaction(product);
			Assert.Contains("\"productId\":\"billing_test_coins\"", Encoding.UTF8.GetString(Convert.FromBase64String(transaction.ValidationInfo)));
			Assert.Single((await facade.GetPurchases("inapp")).Where(p => p.OriginalJson.Contains("billing_test_coins")));

			transaction.Finish();
			Assert.Empty((await facade.GetPurchases("inapp")).Where(p => p.OriginalJson.Contains("billing_test_coins")));
		}
	}
}
