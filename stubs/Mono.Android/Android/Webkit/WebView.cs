// Stands in for android.webkit.WebView of Xamarin's Mono.Android, which the project names only.
using Android.Runtime;

namespace Android.Webkit
{
	[Register("android/webkit/WebView")]
	public class WebView
	{
	}
}
