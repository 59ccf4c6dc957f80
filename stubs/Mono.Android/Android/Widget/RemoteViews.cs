// Stands in for android.widget.RemoteViews of Xamarin's Mono.Android: a layout of another package
// and the texts set for its views; with nothing shown here, it keeps none of them.
using Android.Runtime;

namespace Android.Widget
{
	[Register("android/widget/RemoteViews")]
	public class RemoteViews : Java.Lang.Object
	{
		public RemoteViews(string packageName, int layoutId)
		{
		}

		public void SetTextViewText(int viewId, string text)
		{
		}
	}
}
