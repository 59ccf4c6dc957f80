/*
 * Wraps a callback so that disposing the object, such as leaving a using block, runs it.
 */
using System;

namespace BelviRen.Social.Utils {
    public class DisposeAction : IDisposable {
        readonly Action _action;

        public DisposeAction(Action action) {
            _action = action;
        }

        public void Dispose() {
            // Each Dispose call runs the action again, and a null action throws here.
            _action.Invoke();
        }
    }
}
