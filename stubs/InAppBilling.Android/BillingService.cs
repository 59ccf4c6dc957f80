// Stands in for InAppBilling.Android's billing service (Google Play in-app billing). There is no Play
// Store here: the store answers unpaid. It knows each product the app asks for, at no price it could
// charge; a purchase flow ends cancelled, no money taken, unless a test's own call has paid for that
// product first (CompletePurchaseForTest, which the app never calls). A completed purchase stays
// owned until it is consumed.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;

namespace InAppBilling.Android
{
	public interface IBillingService : IDisposable
	{
		bool Connected { get; }
		bool PurchasesSupported { get; }
		Task Connect();
		void Disconect();
		void HandleActivityResult(int requestCode, int resultCode, Intent data);
		Task<TResponse> SendRequest<TResponse>(BillingRequest<TResponse> request) where TResponse : BillingResponse;
	}

	public class BillingService : IBillingService
	{
		/// <summary>
		/// The purchases the account owns and has not consumed, and the products a test has paid for.
		/// </summary>
		internal static readonly List<Purchase> Owned = new List<Purchase>();
		internal static readonly HashSet<string> PaidForTest = new HashSet<string>();

		public bool Connected { get; private set; }

		/// <summary>
		/// In-app products are supported once connected.
		/// </summary>
		public bool PurchasesSupported
		{
			get { return Connected; }
		}

		/// <summary>
		/// Test-only: the next purchase of this product completes, as if paid. The app never calls it.
		/// </summary>
		public static void CompletePurchaseForTest(string productId)
		{
			lock (Owned)
			{
				PaidForTest.Add(productId);
			}
		}

		public Task Connect()
		{
			Connected = true;
			return Task.CompletedTask;
		}

		public void Disconect()
		{
			Connected = false;
		}

		/// <summary>
		/// The purchase flow's own activity is never started here, so no result of it comes back.
		/// </summary>
		public void HandleActivityResult(int requestCode, int resultCode, Intent data)
		{
		}

		public Task<TResponse> SendRequest<TResponse>(BillingRequest<TResponse> request) where TResponse : BillingResponse
		{
			if (!Connected)
			{
				throw new InvalidOperationException("Billing service is not connected");
			}
			lock (Owned)
			{
				return Task.FromResult(request.Answer());
			}
		}

		public void Dispose()
		{
			Disconect();
		}
	}
}
