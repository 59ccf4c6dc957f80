// Stands in for android.provider.Settings of Xamarin's Mono.Android: the secure settings that the
// project reads. The Android id is 16 hex digits, fixed for this machine.
using System;
using System.Security.Cryptography;
using System.Text;
using Android.Content;

namespace Android.Provider
{
	public static class Settings
	{
		public static class Secure
		{
			public const string AndroidId = "android_id";

			/// <summary>
			/// The value of the named setting; null for one that is not set.
			/// </summary>
			public static string GetString(ContentResolver resolver, string name)
			{
				if (name != AndroidId)
				{
					return null;
				}
				var hash = SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName));
				return Convert.ToHexString(hash, 0, 8).ToLowerInvariant();
			}
		}
	}
}
