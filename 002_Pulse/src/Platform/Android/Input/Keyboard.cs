/*
 * Bridges Android key events and the soft keyboard to engine key and text events. The constructor
 * registers itself as key listener on both the view and the activity. HandleKeyEvent maps the key
 * code and raises KeyDown or KeyUp. On release it edits a line buffer whose changes are forwarded
 * as TextChanged while the keyboard is shown.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using Pulse.Events;
using Pulse.Input;
using Pulse.Utils;
using KeyEvent = Pulse.Events.KeyEvent;

namespace Pulse.Platform.Android.Input
{
	internal class Keyboard : IKeyboard, IKeyEventListener
	{
		public event Action<KeyEvent> KeyDown = e => {};
		public event Action<KeyEvent> KeyUp = e => {};
		public event Action<TextEvent> TextChanged = t => {};

		/// <summary>
		/// A static map shared by all instances; each constructor rewrites the same ten entries.
		/// </summary>
		private static readonly Dictionary<Keycode, Keys> Keys = new Dictionary<Keycode, Keys>();
		private readonly InputMethodManager _manager;
		private readonly EditedLine _editedLine = new EditedLine();
		private readonly AndroidView _view;

		public Keyboard(AndroidActivity activity, AndroidView view)
		{
			_view = view;
			_view.KeyListener = this;
			activity.KeyListener = this;
			_manager = InputMethodManager.FromContext(activity);
			Keys[Keycode.Back] = Pulse.Input.Keys.Back;
			Keys[Keycode.Home] = Pulse.Input.Keys.Home;
			Keys[Keycode.Menu] = Pulse.Input.Keys.Menu;
			Keys[Keycode.Search] = Pulse.Input.Keys.Search;
			Keys[Keycode.Call] = Pulse.Input.Keys.Call;
			Keys[Keycode.Endcall] = Pulse.Input.Keys.Endcall;
			Keys[Keycode.VolumeUp] = Pulse.Input.Keys.VolumeUp;
			Keys[Keycode.VolumeDown] = Pulse.Input.Keys.VolumeDown;
			Keys[Keycode.Enter] = Pulse.Input.Keys.Enter;
			Keys[Keycode.Del] = Pulse.Input.Keys.BackSpace;
		}

		public void Show(KeyboardInitialData initialData)
		{
			// Removing before adding keeps a single subscription when Show is called repeatedly.
			_editedLine.TextChanged -= OnTextChanged;
			_editedLine.TextChanged += OnTextChanged;
			_editedLine.Text = initialData.Text;
			_manager.ShowSoftInput(_view, ShowFlags.Forced);
		}

		public void Hide()
		{
			_editedLine.TextChanged -= OnTextChanged;
			_manager.HideSoftInputFromWindow(_view.WindowToken, 0);
		}

		public void SetText(string text)
		{
			_editedLine.Text = text;
		}

		public void Dispose()
		{
			_manager.Dispose();
		}

		public bool HandleKeyEvent(global::Android.Views.KeyEvent e)
		{
			var key = KeycodeToKeys(e.KeyCode);
			var state = GetStateFor(e.Action);
			// A key with a Unicode character is dispatched with that character. An event with no
			// single character but a string appends the whole string to the line and is always
			// reported as handled.
			if(e.UnicodeChar != 0)
			{
				return ProcessEvent(state, new KeyEvent((char) e.UnicodeChar, key, state));
			}
			if(e.Characters != null)
			{
				_editedLine.Append(e.Characters);
				return true;
			}
			return ProcessEvent(state, new KeyEvent('\0', key, state));
		}

		private void OnTextChanged(string text)
		{
			TextChanged(new TextEvent(text));
		}

		private bool ProcessEvent(KeyState keyState, KeyEvent keyEvent)
		{
			// Text is edited on release, before KeyUp handlers run: backspace deletes, Enter and
			// Back change nothing, and other keys append their symbol.
			if(keyState == KeyState.Up)
			{
				ProcessText(keyEvent);
			}
			if(keyState == KeyState.Down)
			{
				KeyDown(keyEvent);
			}
			else if(keyState == KeyState.Up)
			{
				KeyUp(keyEvent);
			}
			return keyEvent.IsAccepted;
		}

		private void ProcessText(KeyEvent keyEvent)
		{
			switch (keyEvent.KeyCode)
			{
				case Pulse.Input.Keys.BackSpace:
					_editedLine.Delete();
					break;
				case Pulse.Input.Keys.Enter:
					break;
				case Pulse.Input.Keys.Back:
					break;
				default:
					_editedLine.Append(keyEvent.KeySymbol);
					break;
			}
		}

		private Keys KeycodeToKeys(Keycode keycode)
		{
			Keys key;
			// Unmapped key codes yield the default Keys value.
			Keys.TryGetValue(keycode, out key);
			return key;
		}

		private KeyState GetStateFor(KeyEventActions action)
		{
			switch (action)
			{
				// Multiple is treated as a release, so it edits text and raises KeyUp.
				case KeyEventActions.Multiple:
					return KeyState.Up;
				case KeyEventActions.Down:
					return KeyState.Down;
				case KeyEventActions.Up:
					return KeyState.Up;
				default:
					return KeyState.Unknown;
			}
		}
	}
}
