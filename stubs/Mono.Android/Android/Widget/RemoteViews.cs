// Stands in for android.widget.RemoteViews of Xamarin's Mono.Android: a layout of another package
// and the texts set for its views, kept by view id.
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Widget
{
	[Register("android/widget/RemoteViews")]
	public class RemoteViews : Java.Lang.Object
	{
		private readonly Dictionary<int, string> _texts = new Dictionary<int, string>();

		public RemoteViews(string packageName, int layoutId)
		{
			Package = packageName;
			LayoutId = layoutId;
		}

		public string Package { get; private set; }
		public int LayoutId { get; private set; }

		public void SetTextViewText(int viewId, string text)
		{
			_texts[viewId] = text;
		}
	}
}
