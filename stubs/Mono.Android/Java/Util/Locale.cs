// Stands in for java.util.Locale of Xamarin's Mono.Android: the default locale, taken from the
// process's current culture as Android takes it from the system settings.
using System.Globalization;
using Android.Runtime;

namespace Java.Util
{
	[Register("java/util/Locale")]
	public sealed class Locale : Java.Lang.Object
	{
		private readonly CultureInfo _culture;

		private Locale(CultureInfo culture)
		{
			_culture = culture;
		}

		public static Locale Default
		{
			get { return new Locale(CultureInfo.CurrentCulture); }
		}

		/// <summary>
		/// The ISO 639 language code, such as "en"; empty for the invariant culture.
		/// </summary>
		public string Language
		{
			get { return _culture.Name.Length == 0 ? string.Empty : _culture.TwoLetterISOLanguageName; }
		}

		/// <summary>
		/// The ISO 3166 country code, such as "US"; empty when the culture names no country.
		/// </summary>
		public string Country
		{
			get
			{
				var parts = _culture.Name.Split('-');
				return parts.Length > 1 ? parts[parts.Length - 1].ToUpperInvariant() : string.Empty;
			}
		}
	}
}
