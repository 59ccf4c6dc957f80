// Stands in for android.app.Dialog and AlertDialog of Xamarin's Mono.Android: the dialog keeps its
// title, message and buttons; with no screen here, showing it marks it shown, and a click on one
// of its buttons reaches the listener given for it.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;

namespace Android.App
{
	[Register("android/app/Dialog")]
	public class Dialog : Java.Lang.Object, IDialogInterface
	{
		public bool IsShowing { get; private set; }

		public void Show()
		{
			IsShowing = true;
		}

		public void Dismiss()
		{
			IsShowing = false;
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
