// Stands in for android.view's KeyEvent and MotionEvent of Xamarin's Mono.Android: events as the
// system delivers them, keeping what they were made with.
using System;
using Android.Runtime;

namespace Android.Views
{
	public enum Keycode
	{
		Home = 3,
		Back = 4,
		Call = 5,
		Endcall = 6,
		VolumeUp = 24,
		VolumeDown = 25,
		Enter = 66,
		Del = 67,
		Menu = 82,
		Search = 84
	}

	public enum KeyEventActions
	{
		Down = 0,
		Up = 1,
		Multiple = 2
	}

	[Flags]
	public enum KeyEventFlags
	{
		FromSystem = 0x8
	}

	public enum MotionEventActions
	{
		Down = 0,
		Up = 1,
		Move = 2,
		PointerDown = 5,
		PointerUp = 6
	}

	[Register("android/view/KeyEvent")]
	public class KeyEvent : Java.Lang.Object
	{
		public KeyEvent(KeyEventActions action, Keycode code)
		{
			Action = action;
			KeyCode = code;
		}

		public KeyEventActions Action { get; private set; }
		public Keycode KeyCode { get; private set; }
		public KeyEventFlags Flags { get; private set; }
		public string Characters { get; private set; }

		/// <summary>
		/// The character the key types; of the keys here only Enter types one ('\n').
		/// </summary>
		public int UnicodeChar
		{
			get { return KeyCode == Keycode.Enter ? '\n' : 0; }
		}
	}

	[Register("android/view/MotionEvent")]
	public sealed class MotionEvent : Java.Lang.Object
	{
		private float _x;
		private float _y;

		private MotionEvent()
		{
		}

		public MotionEventActions Action { get; private set; }

		/// <summary>
		/// Milliseconds of SystemClock's uptime base.
		/// </summary>
		public long EventTime { get; private set; }
		public long DownTime { get; private set; }

		public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
		{
			return new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, _x = x, _y = y };
		}

		public float GetX()
		{
			return _x;
		}

		public float GetY()
		{
			return _y;
		}
	}
}
