// Stands in for java.net.URLDecoder of Xamarin's Mono.Android: decodes
// application/x-www-form-urlencoded text ('+' is a space, %XX a byte) in the named charset.
using System.Text;

namespace Java.Net
{
	public static class URLDecoder
	{
		public static string Decode(string s, string enc)
		{
			return System.Web.HttpUtility.UrlDecode(s, Encoding.GetEncoding(enc));
		}
	}
}
