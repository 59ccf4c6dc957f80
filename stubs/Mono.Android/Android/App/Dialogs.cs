// Stands in for android.app.Dialog and AlertDialog of Xamarin's Mono.Android: the dialog keeps its
// title, message and buttons; with no screen here, showing it marks it shown, and a click on one
// of its buttons reaches the listener given for it. The shown dialogs are kept, the last on top,
// for the host that plays the user; showing one is logged.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;

namespace Android.App
{
	[Register("android/app/Dialog")]
	public class Dialog : Java.Lang.Object, IDialogInterface
	{
		private static readonly List<Dialog> ShownDialogs = new List<Dialog>();

		public bool IsShowing { get; private set; }

		/// <summary>
		/// The dialog on top of the screen: the last shown that still shows; null when none does.
		/// </summary>
		internal static Dialog Shown
		{
			get { return ShownDialogs.Count == 0 ? null : ShownDialogs[ShownDialogs.Count - 1]; }
		}

		public void Show()
		{
			IsShowing = true;
			ShownDialogs.Remove(this);
			ShownDialogs.Add(this);
			Console.Error.WriteLine("Android: dialog shown: " + this);
		}

		public void Dismiss()
		{
			IsShowing = false;
			ShownDialogs.Remove(this);
		}
	}

	[Register("android/app/AlertDialog")]
	public class AlertDialog : Dialog
	{
		public const int ButtonPositive = -1;
		public const int ButtonNegative = -2;

		private readonly Dictionary<int, Tuple<string, EventHandler<DialogClickEventArgs>>> _buttons =
			new Dictionary<int, Tuple<string, EventHandler<DialogClickEventArgs>>>();

		public string Title { get; private set; }
		public string Message { get; private set; }
		public bool Cancelable { get; private set; }

		internal bool HasButton(int which)
		{
			return _buttons.ContainsKey(which);
		}

		/// <summary>
		/// A click on a button dismisses the dialog, then calls its listener.
		/// </summary>
		public void Click(int which)
		{
			Tuple<string, EventHandler<DialogClickEventArgs>> button;
			Dismiss();
			if (_buttons.TryGetValue(which, out button) && button.Item2 != null)
			{
				button.Item2(this, new DialogClickEventArgs(which));
			}
		}

		public override string ToString()
		{
			var texts = new List<string>();
			foreach (var button in _buttons.Values)
			{
				texts.Add(button.Item1);
			}
			return Title + ": " + Message + " [" + string.Join(" | ", texts) + "]";
		}

		public class Builder : Java.Lang.Object
		{
			private readonly AlertDialog _dialog = new AlertDialog();

			public Builder(Context context)
			{
			}

			public Builder SetTitle(string title)
			{
				_dialog.Title = title;
				return this;
			}

			public Builder SetMessage(string message)
			{
				_dialog.Message = message;
				return this;
			}

			public Builder SetCancelable(bool cancelable)
			{
				_dialog.Cancelable = cancelable;
				return this;
			}

			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
			{
				_dialog._buttons[ButtonPositive] = Tuple.Create(text, handler);
				return this;
			}

			public Builder SetNegativeButton(string text, IDialogInterfaceOnClickListener listener)
			{
				_dialog._buttons[ButtonNegative] = Tuple.Create(text, listener == null
					? (EventHandler<DialogClickEventArgs>)null
					: (s, e) => listener.OnClick(_dialog, e.Which));
				return this;
			}

			public AlertDialog Create()
			{
				return _dialog;
			}
		}
	}
}
