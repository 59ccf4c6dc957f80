// Stands in for Gcm.Client (Google Cloud Messaging push). Push registration goes through Google Play
// services, which this device has not: the device check refuses it, as Gcm.Client does on such a
// device, and so does a registration; no push message ever arrives.
using System;
using Android.Content;

namespace Gcm.Client
{
	public static class GcmClient
	{
		private const string GsfPackage = "com.google.android.gsf";

		public static void CheckDevice(Context context)
		{
			Refuse();
		}

		/// <summary>
		/// The app's manifest is the one its attributes describe; there is nothing more to check.
		/// </summary>
		public static void CheckManifest(Context context)
		{
		}

		public static void Register(Context context, params string[] senderIds)
		{
			Refuse();
		}

		/// <summary>
		/// Nothing was ever registered.
		/// </summary>
		public static void UnRegister(Context context)
		{
		}

		private static void Refuse()
		{
			Console.Error.WriteLine("Gcm: push registration refused, no Google Play services");
			throw new InvalidOperationException("Device does not have package " + GsfPackage);
		}
	}
}
