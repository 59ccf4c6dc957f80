/*
 * Sends platform keyboard events to whichever listener last asked for soft input. The constructor
 * attaches one handler to key down, key up and text changes. ShowSoftInput stores the receiver and
 * shows the keyboard, and HideSoftInput hides it and clears the receiver. Between those two calls,
 * every key event is passed to the receiver unchanged, and outside them key events are dropped.
 */
using System;
using Pulse.Events;

namespace Pulse.Input
{
    public abstract class InputManagerBase<TKeyboard> : Disposable, IInputManager
        where TKeyboard : IKeyboard
    {
        private readonly TKeyboard _platformKeyboard;

        public IKeyboard Keyboard
        {
            get { return _platformKeyboard; }
        }

        private IEventListener _receiver;

        /// <summary>
        /// Both events start with an empty handler, so they can be raised without a null check.
        /// </summary>
        public event Action<IEventListener> ShowingSoftInput = delegate { };
        public event Action HiddingSoftInput = delegate { };

        protected InputManagerBase(TKeyboard keyboard)
        {
            _platformKeyboard = keyboard;
            keyboard.KeyDown += OnKey;
            keyboard.KeyUp += OnKey;
            keyboard.TextChanged += OnKey;
        }

        public void ShowSoftInput(IEventListener receiver, InputInitialData inputInitialData)
        {
            _receiver = receiver;
            Keyboard.Show(inputInitialData.Keyboard);
            ShowingSoftInput(receiver);
        }

        public void HideSoftInput()
        {
            Keyboard.Hide();
            _receiver = null;
            HiddingSoftInput();
        }

        private void OnKey(Event keyEvent)
        {
            if(_receiver != null)
                _receiver.SendEvent(keyEvent);
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing)
                _platformKeyboard.Dispose();
        }
    }
}
