// Stands in for android.util.DisplayMetrics of Xamarin's Mono.Android: the size of a display in pixels.
using Android.Runtime;

namespace Android.Util
{
	[Register("android/util/DisplayMetrics")]
	public class DisplayMetrics : Java.Lang.Object
	{
		public int WidthPixels { get; set; }
		public int HeightPixels { get; set; }
	}
}
