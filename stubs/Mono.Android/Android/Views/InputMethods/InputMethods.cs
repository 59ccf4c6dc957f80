// Stands in for android.view.inputmethod of Xamarin's Mono.Android: the editor attributes a view
// fills in, and the input method manager, which keeps whether the soft keyboard is shown.
using System;
using Android.Content;
using Android.Runtime;

namespace Android.Views.InputMethods
{
	[Flags]
	public enum ImeFlags
	{
		NoExtractUi = 0x10000000
	}

	public enum ImeAction
	{
		Done = 6
	}

	[Flags]
	public enum ShowFlags
	{
		Forced = 2
	}

	[Flags]
	public enum HideSoftInputFlags
	{
	}

	[Register("android/view/inputmethod/InputConnection")]
	public interface IInputConnection : IJavaObject
	{
	}

	[Register("android/view/inputmethod/EditorInfo")]
	public class EditorInfo : Java.Lang.Object
	{
		public ImeFlags ImeOptions { get; set; }
		public Android.Text.InputTypes InputType { get; set; }
	}

	[Register("android/view/inputmethod/InputMethodManager")]
	public sealed class InputMethodManager : Java.Lang.Object
	{
		public static InputMethodManager FromContext(Context context)
		{
			return (InputMethodManager)context.GetSystemService(Context.InputMethodService);
		}

		/// <summary>
		/// The view the soft keyboard is shown for; null while it is hidden.
		/// </summary>
		public View ShownFor { get; private set; }

		public bool ShowSoftInput(View view, ShowFlags flags)
		{
			ShownFor = view;
			return true;
		}

		/// <summary>
		/// Hides the keyboard if it is shown for a view of that window; false when it was not.
		/// </summary>
		public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags)
		{
			if (ShownFor == null || windowToken == null || ShownFor.WindowToken != windowToken)
			{
				return false;
			}
			ShownFor = null;
			return true;
		}
	}
}

namespace Android.Text
{
	[Flags]
	public enum InputTypes
	{
	}
}
