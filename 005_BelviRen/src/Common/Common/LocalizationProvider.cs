/*
 * Returns the requested locale when it was passed to the constructor as supported, otherwise "en".
 * Matching is exact and case-sensitive, so regional variants must be listed separately.
 */
using System.Collections.Generic;

namespace BelviRen.Common.Common {
	public class LocalizationProvider {
		private string _defaultLocale = "en";

		private readonly HashSet<string> _supportedLocales;

		public LocalizationProvider(params string[] supportedLocales) {
			_supportedLocales = new HashSet<string>(supportedLocales);
		}

		public string GetLocaleCode(string locale) {
			if (_supportedLocales.Contains(locale)) {
				return locale;
			}
			else {
				return _defaultLocale;
			}
		}
	}
}
