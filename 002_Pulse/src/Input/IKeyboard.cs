/*
 * Keyboard that raises key down, key up and text change events, and can be shown with initial
 * text, hidden, or given new text.
 */
using System;
using Pulse.Events;

namespace Pulse.Input
{
    public interface IKeyboard : IDisposable
    {
        event Action<KeyEvent> KeyDown;
        event Action<KeyEvent> KeyUp;
        event Action<TextEvent> TextChanged;

        void Show(KeyboardInitialData initialData);
        void Hide();

        void SetText(string text);
    }
}
