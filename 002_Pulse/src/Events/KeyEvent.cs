/*
 * A keyboard event that carries the typed character, the key code and the key state. All three are
 * set once in the constructor.
 */
using Pulse.Input;

namespace Pulse.Events
{
    public class KeyEvent: Event
    {
		#region Public fields
        public readonly char KeySymbol;
        public readonly Keys KeyCode;
		public readonly KeyState State;
        #endregion
        #region Constructors

		public KeyEvent(char keySymbol, Keys code, KeyState st)
		{
			KeySymbol = keySymbol;
			KeyCode = code;
			State = st;
		}
		#endregion
    }
}
