/*
 * Owns the keyboard and shows or hides soft input for a receiving listener, with events for
 * showing, which carry the receiver, and for hiding.
 */
using System;
using Pulse.Events;
namespace Pulse.Input
{
    public interface IInputManager : IDisposable
    {
        IKeyboard Keyboard { get; }

        event Action<IEventListener> ShowingSoftInput;
        event Action HiddingSoftInput;

        void ShowSoftInput(IEventListener receiver, InputInitialData initialData);
        void HideSoftInput();
    }
}
