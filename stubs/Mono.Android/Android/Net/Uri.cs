// Stands in for android.net.Uri of Xamarin's Mono.Android: an immutable URI reference parsed from
// its text, which it gives back unchanged.
using Android.Runtime;

namespace Android.Net
{
	[Register("android/net/Uri")]
	public sealed class Uri : Java.Lang.Object
	{
		private readonly string _text;

		private Uri(string text)
		{
			_text = text;
		}

		public static Uri Parse(string uriString)
		{
			return new Uri(uriString);
		}

		/// <summary>
		/// An opaque URI of the scheme, the scheme-specific part and the fragment, the last two encoded.
		/// </summary>
		public static Uri FromParts(string scheme, string ssp, string fragment)
		{
			return new Uri(scheme + ":" + System.Uri.EscapeDataString(ssp) + (fragment == null ? "" : "#" + System.Uri.EscapeDataString(fragment)));
		}

		/// <summary>
		/// The part before the first ':', or null for a relative reference.
		/// </summary>
		public string Scheme
		{
			get
			{
				var colon = _text.IndexOf(':');
				var slash = _text.IndexOfAny(new[] { '/', '?', '#' });
				return colon > 0 && (slash < 0 || colon < slash) ? _text.Substring(0, colon) : null;
			}
		}

		public override string ToString()
		{
			return _text;
		}
	}
}
